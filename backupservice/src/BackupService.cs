/*
 * Runs as a Windows service that schedules full and incremental backups for the plans in
 * ConstConfig.allConfs, watches each plan's source directories for file changes, and applies plan
 * edits sent by the client over a named pipe. The constructor loads the shared config, computes
 * next backup times, starts the pipe reader on a pool thread and attaches watchers. OnStart then
 * checks registration and starts a 5-second timer whose ticks decide which backups are due.
 * Watcher events append to a dated change log and to a per-source change list that incremental
 * backups read. The pipe thread, timer ticks and watcher events run on separate threads and all
 * touch allConfs and the watcher dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using backup.util;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using System.Threading;
using System.IO.Pipes;
using NLog;
using System.Security.Principal;
using System.Security.Cryptography;
using backup.service.util;

namespace backup.service
{
    public class BackupService : ServiceBase
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set to a 5000 ms interval in OnStart; every tick runs TimerTasks, and the second-based
        /// windows there assume ticks this close together.
        /// </summary>
        private System.Timers.Timer tm = new System.Timers.Timer();

        /// <summary>
        /// 监控配置文件夹下所有的备份配置文件的监听者
        /// </summary>
        private Dictionary<string, FileSystemWatcher> watchers = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// 监控配置文件夹下所有的备份配置文件的监听者计数
        /// </summary>
        private Dictionary<string, int> watchersRefCount = new Dictionary<string, int>();

        /// <summary>
        /// Order matters here: the config must be loaded before next times are computed, and both
        /// must be done before watchers and the pipe reader use allConfs.
        /// </summary>
        public BackupService() {
            InitializeComponent();
            // Passing null makes InitConfig use the folder of the running executable, so the
            // service reads the same plan and global files as the client in that folder.
            ConstConfig.InitConfig(null);
            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                DateTime now = DateTime.Now;

                foreach (Config backupInfo in ConstConfig.allConfs)
                {
                    // Gives every loaded plan next backup times based on the current moment, so
                    // TimerTasks has times to compare against on its first tick.
                    BackupUtil.computeNextBackupTime(backupInfo, now);
                }
                // StartPipeline and WatcherChanges share one try block, so if the pipe cannot be
                // created, no watchers are attached; the error is only logged and the service
                // still constructs.
                StartPipeline();
                //启用文件监控服务
                WatcherChanges(ConstConfig.allConfs);

            }
            catch (Exception ex)
            {
                log.Error(ex, "启动服务过程中发生异常，" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Logs exceptions that no other code caught.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                log.Debug("未知异常来源类型：{0}", sender.GetType());
                // If ExceptionObject is not an Exception, this is null and the next line throws;
                // the outer catch then logs a fixed message instead.
                Exception exceptionObject = e.ExceptionObject as Exception;
                log.Error(exceptionObject,"来自“backupServer”的全局未知异常。" + exceptionObject.Message + Environment.NewLine + exceptionObject.InnerException + Environment.NewLine + exceptionObject.StackTrace);
            }
            catch
            {
                log.Error("处理未知异常失败！");
            }            
        }

        protected override void OnStart(string[] args)
        {
            // registerConfirm has already called Stop when it returns false, so the timer is never
            // started and no backups run.
            if (!registerConfirm())
                return;
            log.Info("服务已启动成功！");
            // 5000 ms; the 5-second and 30-second windows checked in TimerTasks rely on this tick
            // length.
            tm.Interval = 5000;
            tm.Elapsed += new ElapsedEventHandler(TimerTasks);
            this.tm.Enabled = true;
            tm.Start();
            log.Info("定时任务已启动成功！");
            //检查当前用户是否管理员角色
            try {
                // The role is only logged; nothing later depends on whether the account is an
                // administrator.
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
                if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    log.Info("当前用户是管理员用户");
                }
                else
                {
                    log.Info("当前用户不是管理员用户");
                }
            }catch(Exception ex)
            {
                log.Error(ex, "获取当前用户角色失败。" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        protected override void OnStop()
        {
            log.Info("服务已停止！");
            // Only the timer stops; the pipe reader thread and the file watchers stay active.
            tm.Stop();
        }

        private void StartPipeline()
        {
            // A server end allowing at most two instances of this pipe name, stored in ConstConfig
            // so Close and ReadPipe can replace it.
            ConstConfig.PipeServer = new NamedPipeServerStream(ConstConfig.ServerPipeName, PipeDirection.InOut, 2);
            try
            {
                // ReadPipe only queues work, so this catch sees errors from queueing, not from
                // reading commands; those are handled inside the queued loop.
                ReadPipe();
            }
            catch (Exception ex)
            {
                log.Error(ex, "管道Reader读取异常,{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
            }

        }

        private void ReadPipe()
        {
            // The loop runs for the life of the process on one pool thread and handles commands
            // one at a time in arrival order.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                ConstConfig.PipeServer.WaitForConnection();
                StreamReader sr = new StreamReader(ConstConfig.PipeServer);
                while (true)
                {
                    String command = null;
                    try
                    {
                        // ReadToEnd returns only when the client closes its end, so each
                        // connection carries exactly one JSON command. On the next pass the stream
                        // is already at its end and an empty string comes back, which triggers the
                        // reconnect below.
                        command = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(command))
                        {
                            // The old instance is disconnected and disposed before a new server
                            // with the same name is created, then the thread blocks until the next
                            // client connects.
                            Close();
                            ConstConfig.PipeServer = new NamedPipeServerStream(ConstConfig.ServerPipeName, PipeDirection.InOut, 2);
                            ConstConfig.PipeServer.WaitForConnection();
                            sr = new StreamReader(ConstConfig.PipeServer);
                        }

                        log.Debug("循环读取管道内容：{0}", command);
                        // The empty string that triggered a reconnect is skipped here; only a
                        // non-blank payload is parsed.
                        if (!string.IsNullOrWhiteSpace(command))
                        {
                            ConfigChangeInfo ccInfo = JsonConvert.DeserializeObject<ConfigChangeInfo>(command);
                            // Type codes: 1 add, 2 modify, 3 delete, 4 change enabled status, 5
                            // delete all. Any other value is ignored.
                            switch (ccInfo.Type)
                            {
                                case 1:
                                    AddConfig(ccInfo);
                                    break;
                                case 2:
                                    ModifyConfig(ccInfo);
                                    break;
                                case 3:
                                    DeleteConfig(ccInfo);
                                    break;
                                case 4:
                                    ChangeConfigStatus(ccInfo);
                                    break;
                                case 5:
                                    DeleteAllConfig();
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A bad JSON payload or a bad index throws into this catch and is only
                        // logged, so the reader keeps serving later commands.
                        log.Error(ex, "管道服务异常，{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                    }
                }
            }, ConstConfig.PipeServer);
        }




        /// <summary>
        /// 关闭管道
        /// </summary>
        private void Close()
        {
            // Disconnect on a server that never had a client may throw; the caller's catch in
            // ReadPipe logs it.
            if (ConstConfig.PipeServer != null)
            {
                ConstConfig.PipeServer.Disconnect();
                ConstConfig.PipeServer.Close();
                ConstConfig.PipeServer.Dispose();
            }
        }

        /// <summary>
        /// 增加备份配置
        /// </summary>
        /// <param name="ccInfo"></param>
        private void AddConfig(ConfigChangeInfo ccInfo)
        {
            try
            {
                log.Info("新增配置计划");
                // Appended at the end, so later pipe commands refer to it by its position in
                // allConfs, the same position the client uses.
                Config conf = new Config(ccInfo);
                ConstConfig.allConfs.Add(conf);
                BackupUtil.computeNextBackupTime(conf, DateTime.Now);
                // Only the new plan's directories are processed, so shared directories get their
                // reference count raised instead of a second watcher.
                WatcherChanges(new List<Config>(new Config[] { conf }));
            }
            catch (Exception ex)
            {
                log.Error(ex, "重新加载配置异常，" + ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        /// <summary>
        /// 修改备份配置
        /// </summary>
        /// <param name="ccInfo"></param>
        /// <returns></returns>
        private void ModifyConfig(ConfigChangeInfo ccInfo) {

            // The index comes from the client; an index out of range throws and is logged by the
            // ReadPipe loop with nothing changed.
            Config newConf = new Config(ccInfo);
            Config oldConf = ConstConfig.allConfs[ccInfo.Index];
            ConstConfig.allConfs[ccInfo.Index] = newConf;
            //如果之前设置的备份时间没有修改，则沿用之前的已经计算出的下次备份时间
            if (newConf.FullBackupOpened)
            {
                // Carries over the old next times; the checks below recompute them only when the
                // switch or the schedule changed.
                newConf.NextFullBackupTimeEnum = oldConf.NextFullBackupTimeEnum;
            }
            if (newConf.IncBackupOpened)
            {
                newConf.NextIncBackupTimeEnum = oldConf.NextIncBackupTimeEnum;
            }

            //删除原先包含到监控器中的文件
            foreach (DirectoriesPair directories in oldConf.backupDirs)
            {
                int refCount;
                FileSystemWatcher watcher;
                // Reference-count release: a missing count or a count of 1 disposes and removes
                // the watcher, otherwise the count drops by one. Example: a directory shared by
                // two plans has count 2, goes to 1 here, and WatcherChanges below brings it back
                // to 2.
                if (!watchersRefCount.TryGetValue(directories.SourceDirectory, out refCount) || refCount <= 1)
                {
                    if (watchers.TryGetValue(directories.SourceDirectory, out watcher))
                        watcher.Dispose();
                    watchers.Remove(directories.SourceDirectory);
                    watchersRefCount.Remove(directories.SourceDirectory);
                }
                else
                {
                    watchersRefCount[directories.SourceDirectory] = watchersRefCount[directories.SourceDirectory] - 1;
                }
            }
            //添加变化的文件到监控器中
            WatcherChanges(new List<Config>(new Config[] { newConf }));

            //重新计算下次备份日期
            bool fullTimeReCompute = false;
            bool incTimeReCompute = false;
            DateTime now = DateTime.Now;


            // The XOR means the switch changed and the second test means it is now on, so this
            // only fires on an off-to-on change.
            if ((newConf.FullBackupOpened ^ oldConf.FullBackupOpened) && newConf.FullBackupOpened)
            {
                BackupUtil.computeNextFullBackupTime(newConf, now);
                fullTimeReCompute = true;
            }
            if ((newConf.IncBackupOpened ^ oldConf.IncBackupOpened) && newConf.IncBackupOpened)
            {
                BackupUtil.computeNextIncBackupTime(newConf, now);
                incTimeReCompute = true;
            }

            // Covers a backup type that stayed on but whose schedule details differ; skipped if
            // already recomputed above.
            if (newConf.FullBackupOpened && !fullTimeReCompute && FullBackupSettingChanged(newConf, oldConf))
            {
                BackupUtil.computeNextFullBackupTime(newConf, now);
                fullTimeReCompute = true;
            }
            if (newConf.IncBackupOpened && !incTimeReCompute && IncBackupSettingChanged(newConf, oldConf))
            {
                BackupUtil.computeNextIncBackupTime(newConf, now);
                incTimeReCompute = true;
            }
            // A new start time recomputes both next times, skipping any type already recomputed.
            if (!newConf.StartTime.Equals(oldConf.StartTime))
            {
                if (!fullTimeReCompute)
                {
                    BackupUtil.computeNextFullBackupTime(newConf, now);
                }
                if (!incTimeReCompute)
                {
                    BackupUtil.computeNextIncBackupTime(newConf, now);
                }
            }
        }

        /// <summary>
        /// 删除备份配置
        /// </summary>
        /// <param name="ccInfo"></param>
        private void DeleteConfig(ConfigChangeInfo ccInfo)
        {
            // Plans are collected first and removed afterwards, because removing by index inside
            // the loop would shift later indexes. Example: with four plans and indexes [1, 3],
            // removing 1 first would move the old plan 3 to position 2.
            List<Config> needDelConfs = new List<Config>();
            foreach(int index in ccInfo.Indexes)
            {
                Config delConf = ConstConfig.allConfs[index];
                needDelConfs.Add(delConf);
                //删除原先包含到监控器中的文件
                foreach (DirectoriesPair directories in delConf.backupDirs)
                {
                    int refCount;
                    FileSystemWatcher watcher;
                    // Same reference-count release as in ModifyConfig: the watcher is disposed
                    // only when the last plan using that directory goes away.
                    if (!watchersRefCount.TryGetValue(directories.SourceDirectory, out refCount) || refCount <= 1)
                    {
                        if (watchers.TryGetValue(directories.SourceDirectory, out watcher))
                            watcher.Dispose();
                        watchers.Remove(directories.SourceDirectory);
                        watchersRefCount.Remove(directories.SourceDirectory);
                    }
                    else
                    {
                        watchersRefCount[directories.SourceDirectory] = watchersRefCount[directories.SourceDirectory] - 1;
                    }
                }
            }
            foreach (Config conf in needDelConfs)
            {
                ConstConfig.allConfs.Remove(conf);
            }
        }

        private void ChangeConfigStatus(ConfigChangeInfo ccInfo)
        {
            // Acts only when the change list has exactly one entry whose name is "Enabled"; any
            // other combination is ignored.
            if (ccInfo.getChangeContentList().Count == 1 && "Enabled".Equals(ccInfo.getChangeContentList()[0][0]))
            {
                // Convert.ToBoolean accepts only "True" or "False" in any case; other text throws
                // and is logged by the ReadPipe loop.
                bool enable = System.Convert.ToBoolean(ccInfo.getChangeContentList()[0][1]);
                
                foreach(int index in ccInfo.Indexes)
                {
                    Config conf = ConstConfig.allConfs[index];
                    if (enable)
                    {
                        //之前为非enable，需要重新计算最近一次备份时间
                        if (!conf.Enabled)
                        {
                            DateTime now = DateTime.Now;
                            BackupUtil.computeNextFullBackupTime(conf, now);
                        }
                        conf.Enabled = enable;
                    }
                    else
                    {
                        ConstConfig.allConfs[index].Enabled = enable;
                    }
                }               
            }
        }

        /// <summary>
        /// Removes every plan and every watcher in one step, so later ticks find no plans and
        /// return early.
        /// </summary>
        private void DeleteAllConfig()
        {
            log.Info("配置文件被删除，停止备份");
            ConstConfig.allConfs.Clear();
            watchersRefCount.Clear();
            foreach (FileSystemWatcher watcher in watchers.Values)
            {
                watcher.Dispose();
            }
            watchers.Clear();
        }

        /// <summary>
        /// 全量备份设置是否有变化
        /// </summary>
        /// <param name="conf1"></param>
        /// <param name="conf2"></param>
        /// <returns></returns>
        private bool FullBackupSettingChanged(Config conf1, Config conf2)
        {
            // A different style counts as changed at once; otherwise per-day frequency, the day
            // time list, the week list and the monthly frequency are compared. SequenceEqual is
            // order-sensitive, so the same times in a different order count as changed.
            bool changed = !(conf1.FullBackupStyle == conf2.FullBackupStyle);            
            if (!changed)
            {
                changed = conf1.FullBackupFrequencyPerDay != conf2.FullBackupFrequencyPerDay ||
                    !conf1.FullDayBackupTimeList.SequenceEqual(conf2.FullDayBackupTimeList) ||
                    !conf1.FullBackupWeekList.SequenceEqual(conf2.FullBackupWeekList) ||
                    conf1.FullBackupFrequencyPerMonth != conf2.FullBackupFrequencyPerMonth;
            }

            return changed;
        }

        /// <summary>
        /// 增量备份设置是否有变化
        /// </summary>
        /// <param name="conf1"></param>
        /// <param name="conf2"></param>
        /// <returns></returns>
        private bool IncBackupSettingChanged(Config conf1, Config conf2)
        {
            // Same pattern for incremental settings: a different style, or any of the hourly,
            // daily or monthly frequencies differing, counts as changed.
            bool changed = !(conf1.IncBackupStyle == conf2.IncBackupStyle);
            if (!changed)
            {
                changed = conf1.IncHourBackupFrequency != conf2.IncHourBackupFrequency ||
                    conf1.IncDayBackupFrequency != conf2.IncDayBackupFrequency ||
                    conf1.IncMonthBackupFrequency != conf2.IncMonthBackupFrequency;
            }
            return changed;
        }

        /// <summary>
        /// 添加文件监视器，监视文件变化
        /// </summary>
        /// <param name="confs"></param>
        private void WatcherChanges(List<Config> confs)
        {
            // Adds one watcher per distinct source directory string and counts how many plan
            // entries use it.
            log.Debug("为备份源目录添加监控器");
            //为备份源文件添加监控器，监控文件变化
            foreach (Config backupInfo in confs)
            {
                foreach (DirectoriesPair directories in backupInfo.backupDirs)
                {
                    //监控器不存在
                    if (!watchers.Keys.ToList().Contains(directories.SourceDirectory))
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher();
                        //目录不存在时不监控该目录，其余目录照常监控
                        try
                        {
                            // Setting Path to a folder that does not exist throws
                            // ArgumentException; that watcher is disposed and no count is
                            // recorded, so other directories are still watched.
                            watcher.Path = directories.SourceDirectory;
                        }
                        catch (ArgumentException ex)
                        {
                            log.Error(ex, "为备份目录{0}添加监控器失败，{1}", directories.SourceDirectory, ex.Message);
                            watcher.Dispose();
                            continue;
                        }
                        watcher.Changed += new FileSystemEventHandler(fileChanged);
                        watcher.Created += new FileSystemEventHandler(fileChanged);
                        watcher.Deleted += new FileSystemEventHandler(fileChanged);
                        watcher.Renamed += new RenamedEventHandler(fileRenamed);
                        watcher.EnableRaisingEvents = true;
                        // Reports writes, file name changes and directory name changes, in
                        // subfolders as well.
                        watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.DirectoryName | NotifyFilters.FileName;
                        watcher.IncludeSubdirectories = true;
                        watchers.Add(directories.SourceDirectory, watcher);
                        // A new watcher starts with a count of 1; ModifyConfig and DeleteConfig
                        // decrement it.
                        watchersRefCount.Add(directories.SourceDirectory, 1);
                        log.Debug("为备份目录{0}添加监控器", directories.SourceDirectory);
                    }
                    else
                    {
                        // Any later plan entry naming the same directory, including a second entry
                        // in one plan, raises the count instead of adding a watcher.
                        watchersRefCount[directories.SourceDirectory] = watchersRefCount[directories.SourceDirectory] + 1;
                        log.Debug("备份目录{0}监控器已存在", directories.SourceDirectory);
                    }
                }
            }
        }

        /// <summary>
        /// 文件修改或删除事件处理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void fileChanged(object source, FileSystemEventArgs e)
        {
            log.Debug("监控到文件变化：{0}", e.FullPath);
            string changeType = null; 
            // Only these three types reach this handler; renames go to fileRenamed.
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Changed: changeType = "修改文件"; break;
                case WatcherChangeTypes.Created: changeType = "创建文件"; break;
                case WatcherChangeTypes.Deleted: changeType = "删除文件"; break;
            }
            // The sender is the watcher, whose Path selects which per-source change list receives
            // the entry.
            writeChangeLogs((FileSystemWatcher)source, changeType, e.FullPath);
        }

        /// <summary>
        /// 文件重命名事件处理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void fileRenamed(object source, RenamedEventArgs e)
        {
            log.Debug("监控到文件变化：{0}", e.FullPath);
            // The entry records both names as "old --> new" in one line.
            writeChangeLogs((FileSystemWatcher)source, "文件重命名", e.OldFullPath + " --> " + e.FullPath);
        }

        private void TimerTasks(object sender, ElapsedEventArgs e)
        {
            try
            {
                //清除过时的备份
                DateTime now = DateTime.Now;
                // Reads the time as a number yyyyMMddHHmmss so seconds can be compared
                // arithmetically.
                long nowLong = System.Convert.ToInt64(now.ToString("yyyyMMddHHmmss"));
                long midnight = System.Convert.ToInt64(now.ToString("yyyyMMdd") + "000000");
                // True from 00:00:00 to 00:00:04, since midnight + 5 is 00:00:05; with 5-second
                // ticks, cleanup is usually queued once per day.
                if (nowLong >= midnight && nowLong < midnight + 5)
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        log.Debug("检查是否需要删除过时的备份数据");
                        ServerUtil.cleanBackupFile();
                    });
                }

                //检测激活码是否有效
                if (nowLong % 1000 <= 5)
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        registerConfirm();
                    });
                }

                // With no plans the error is logged on every tick, that is every 5 seconds.
                if (ConstConfig.allConfs == null || ConstConfig.allConfs.Count == 0)
                {
                    log.Error("还未做备份配置，无法执行备份");
                    return;
                }
                log.Debug("定时任务检查是否需要执行备份");
                //遍历配置的副本，管道线程可同时修改配置列表
                foreach (Config conf in ConstConfig.allConfs.ToList())
                {
                    double difTime = 0;
                    if (conf.NextFullBackupTimeEnum != null)
                    {
                        // Positive when the scheduled full time has passed; a backup is queued
                        // when it is 0 to under 30 seconds late.
                        difTime = (now - conf.NextFullBackupTime(now)).TotalSeconds;
                        if (conf.Enabled && difTime >= 0 && difTime < 30)
                        {
                             ThreadPool.QueueUserWorkItem(obj =>
                             {
                                 if (ServerUtil.execFullBackup(conf))
                                     log.Info("全量备份成功！");
                                 else
                                     log.Error("全量备份失败！");
                             });
                             
                        }
                    }
                    if (conf.NextIncBackupTimeEnum != null)
                    {
                        difTime = (now - conf.NextIncBackupTime(now)).TotalSeconds;
                        // Unlike the full backup, exactly zero seconds does not count; the window
                        // is above 0 and under 30.
                        if (conf.Enabled && difTime > 0 && difTime < 30)
                        { 
                            ThreadPool.QueueUserWorkItem(obj =>
                            {
                                //执行增量备份
                                Dictionary<String, List<String>> sourceToChangedFiles = new Dictionary<String, List<String>>();
                                // Builds a map from each source directory to the change list read
                                // from its per-source file.
                                foreach (DirectoriesPair dirs in conf.backupDirs)
                                {
                                    string key = dirs.SourceDirectory;
                                    List<string> changedFiles = ReadChangedFiles(key);
                                    sourceToChangedFiles[key] = changedFiles;
                                }

                                if (ServerUtil.execIncBackup(conf, sourceToChangedFiles))
                                {
                                    log.Info("增量备份成功！");
                                    //遍历未删除的监听器，删除对应的变更日志文件
                                    deleteChangedFiles(watchers.Values.ToList());
                                }
                                else
                                {
                                    log.Error("增量备份失败！");
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "尝试执行备份失败！" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
           
        }

        /// <summary>
        /// 记录变更日志
        /// </summary>
        /// <param name="source">变更文件对应的文件监视器</param>
        /// <param name="changeType">文件变更类型：重命名、删除、修改</param>
        /// <param name="fileName">变更的文件名，重命名操作的格式为 旧文件名 --> 新文件名</param>
        public static void writeChangeLogs(FileSystemWatcher source, String changeType, String fileName)
        {
            // Each event is written twice, once to the daily log and once to the per-source list,
            // each under its own lock.
            string nowStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string logName = ConstConfig.FileChangedLogsPath + "changes-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            StringBuilder sb = new StringBuilder();
            log.Debug("写入文件变更记录到文件{0}中", logName);
            try
            {
                ConstConfig.ChangeLogLock.EnterWriteLock();
                // Line format is "[yyyy-MM-dd HH:mm:ss] [type] name" followed by a newline.
                sb.Append("[").Append(nowStr).Append("] [")
                  .Append(changeType).Append("] ")
                  .Append(fileName)
                  .Append(Environment.NewLine);
                System.IO.File.AppendAllText(logName, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                log.Error(ex, "写入文件变更日志信息过程中发生异常，异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                ConstConfig.ChangeLogLock.ExitWriteLock();
            }

            try
            {
                ConstConfig.ChangedFileLock.EnterWriteLock();
                // Substring(22) drops the timestamp: "[" plus 19 time characters plus "] " is 22
                // characters, so the list line starts at "[type] name".
                System.IO.File.AppendAllText(getFileWithChangedFiles(source.Path), sb.ToString().Substring(22), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                log.Error(ex, "写入文件变更记录发生异常，异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                ConstConfig.ChangedFileLock.ExitWriteLock();
            }

        }

        /// <summary>
        /// 读取增量备份需要备份的文件清单
        /// </summary>
        public List<String> ReadChangedFiles(String sourceDir)
        {
            // Uses the same path-to-file mapping as writeChangeLogs, so the directory string must
            // match the watcher's Path exactly.
            return BackupUtil.ReadChangedFiles(getFileWithChangedFiles(sourceDir));
        }

        /// <summary>
        /// 增量备份后删除变更文件
        /// </summary>
        /// <param name="watchers"></param>
        public void deleteChangedFiles(List<FileSystemWatcher> watchers)
        {
           
            foreach (FileSystemWatcher fsw in watchers)
            {
                String newFile = getFileWithChangedFiles(fsw.Path) + ".go";
                // File.Delete does nothing when the file does not exist, so watchers with no ".go"
                // file are passed over silently.
                File.Delete(newFile);
            }
        }

        private bool registerConfirm()
        {
            DateTime registerdate, currentdate;
            // The check fails either when verification returns false or when the current date is
            // after the registration date; both stop the service.
            bool isvalid = VerifyUtil.verifyRegisterInfo(out registerdate, out currentdate);
            if (isvalid)
            {
                if (currentdate > registerdate)
                {
                    log.Error("注册有效期已过，无法继续使用服务");
                    Stop();
                    return false;
                }
            }
            else
            {
                log.Error("软件注册有效期已过，无法继续使用服务");
                Stop();
                return false;
            }
            return true;
        }



        public static String MD5Summary(String str)
        {
            // MD5 over the UTF-8 bytes of the string, turned into hex by BackupUtil.ToHexString.
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
            return BackupUtil.ToHexString(data);
        }

        public static String getFileWithChangedFiles(String path)
        {
            // Maps a source path to "<hex of its MD5>.dat" under the change-list folder, so each
            // distinct path string has one fixed file.
            return BackupUtil.PathCombine(ConstConfig.FileChangedHisPath, MD5Summary(path) + ".dat");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
