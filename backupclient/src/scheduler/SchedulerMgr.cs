/*
 * Holds a lock-guarded list of backup Configs and, on a 5-second timer, checks each one against
 * its next full and incremental backup times, queuing due work on the thread pool. Jobs run only
 * after InitScheduler has created the timer, and calling it again empties the list. AddBackupJob
 * recomputes a Config's times before listing it; the incremental path reads each source's change
 * log, runs the backup and deletes the consumed .go files only when the backup succeeds. During
 * the first five seconds of each day a tick also queues cleanup of expired backups.
 */
using backup.client.backupexec;
using backup.util;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace backup.client.scheduler
{
    /// <summary>
    /// 客户端的备份任务调度：每 5 秒检查一次已加入的备份计划，执行到期的全量与增量备份，
    /// 并在午夜清理过期的备份。
    /// </summary>
    public class SchedulerMgr
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        private static System.Timers.Timer timer;
        /// <summary>
        /// Shared by the timer thread and callers of Add and Remove; every access goes through
        /// lock(jobs).
        /// </summary>
        private static List<Config> jobs = new List<Config>();

        public static void InitScheduler()
        {
            // Only the old timer is stopped; its Elapsed handler is left attached, and a new timer
            // with a fresh handler replaces it.
            if (timer != null)
            {
                timer.Stop();
            }
            lock (jobs)
            {
                jobs.Clear();
            }
            timer = new System.Timers.Timer(5000);
            timer.Elapsed += new ElapsedEventHandler(RunDueJobs);
            timer.Start();
        }

        public static void AddAllBackupJob()
        {
            ConstConfig.allConfs.ForEach(AddBackupJob);
        }

        public static void AddBackupJob(Config conf)
        {
            // Times are recomputed from now even when the Config is already listed, so calling
            // this again on a listed Config refreshes its schedule without adding a duplicate.
            BackupUtil.computeNextBackupTime(conf, DateTime.Now);
            lock (jobs)
            {
                // List.Contains uses the Config's Equals, so unless Config overrides it, the same
                // instance is never added twice.
                if (!jobs.Contains(conf))
                {
                    jobs.Add(conf);
                }
            }
        }

        public static void RemoveBackupJob(Config conf)
        {
            lock (jobs)
            {
                jobs.Remove(conf);
            }
        }

        /// <summary>
        /// 检查并执行到期的任务（与服务端的定时任务相同：到期后 30 秒内执行一次）
        /// </summary>
        public static void RunDueJobs(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // With a 5-second interval, a tick normally falls within the first five seconds after
            // midnight about once per day, and that tick starts the cleanup.
            if (now.TimeOfDay.TotalSeconds < 5)
            {
                ThreadPool.QueueUserWorkItem(obj => ClientBackupUtil.cleanBackupFile());
            }
            List<Config> confs;
            lock (jobs)
            {
                // A copy taken under the lock lets Add and Remove run while this loop walks the
                // snapshot.
                confs = jobs.ToList();
            }
            foreach (Config conf in confs)
            {
                try
                {
                    // A null enumerator means no full schedule was computed. An exception while
                    // computing the time is caught below, so one bad Config does not stop the
                    // others.
                    if (conf.NextFullBackupTimeEnum != null && Due(now, conf.NextFullBackupTime(now), conf))
                    {
                        // Backups run on pool threads so the timer callback returns quickly; the
                        // lambda captures this iteration's conf.
                        ThreadPool.QueueUserWorkItem(obj => ClientBackupUtil.execFullBackup(conf));
                    }
                    if (conf.NextIncBackupTimeEnum != null && Due(now, conf.NextIncBackupTime(now), conf))
                    {
                        ThreadPool.QueueUserWorkItem(obj => execIncBackup(conf));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "尝试执行备份失败！" + ex.Message);
                }
            }
        }

        private static bool Due(DateTime now, DateTime time, Config conf)
        {
            double difTime = (now - time).TotalSeconds;
            // Example: a time of 10:00:00 is due for ticks from 10:00:00 up to before 10:00:30, so
            // a tick at 10:00:03 matches and one at 10:00:31 does not. Disabled Configs are never
            // due.
            return conf.Enabled && difTime >= 0 && difTime < 30;
        }

        /// <summary>
        /// 读取监控器记录的变更清单并执行增量备份，成功后删除已读取的清单
        /// </summary>
        private static void execIncBackup(Config conf)
        {
            Dictionary<String, List<String>> changedFiles = new Dictionary<String, List<String>>();
            foreach (DirectoriesPair dirs in conf.backupDirs)
            {
                // Each source directory gets its own entry in the list; ReadChangedFiles renames
                // the change log to .go and reads it.
                changedFiles[dirs.SourceDirectory] = BackupUtil.ReadChangedFiles(WatcherService.getFileWithChangedFiles(dirs.SourceDirectory));
            }
            if (ClientBackupUtil.execIncBackup(conf, changedFiles))
            {
                foreach (DirectoriesPair dirs in conf.backupDirs)
                {
                    // Deleting the .go files only after success leaves them in place when the
                    // backup fails; File.Delete on a missing file does nothing.
                    File.Delete(WatcherService.getFileWithChangedFiles(dirs.SourceDirectory) + ".go");
                }
            }
        }
    }
}
