/*
 * Keeps one FileSystemWatcher per backup source directory and turns the file events it reports
 * into log lines. The watchers map ties a source directory to its watcher, and watchersRefCount
 * counts how many backup directory entries use it. WatcherChanges creates a watcher or raises a
 * count, and DeleteWatchers lowers a count or disposes the watcher. Every event goes through
 * writeChangeLogs, which appends a timestamped line to a daily change log. It then appends the
 * same line without its timestamp to a per-directory file named by the MD5 of the watcher's path,
 * with each file guarded by its own ConstConfig lock.
 */
using backup.util;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace backup.client.backupexec
{
    class WatcherService
    {
        //目录映射，记录被监控的目录与监控器的映射
        Dictionary<String, FileSystemWatcher> watchers = new Dictionary<String, FileSystemWatcher>();
        //记录监控器的引用计数
        Dictionary<String, int> watchersRefCount = new Dictionary<String, int>();

        private static Logger log = LogManager.GetCurrentClassLogger();

        public WatcherService()
        {
            // Exceptions are only logged, so the service is still constructed if setup fails, and
            // watchers created before the failure stay in place.
            try
            {
                //在构造函数中添加 监控
                WatcherChanges(ConstConfig.allConfs);

            }
            catch (Exception ex)
            {
                log.Error(ex, "启动服务过程中发生异常，" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 添加某个备份计划任务的监控
        /// </summary>
        /// <param name="conf"></param>
        public void AddWatcher(Config conf)
        {
            WatcherChanges(new List<Config>() { conf });
        }

        /// <summary>
        /// 添加所有的监控 （一般用于程序重新加载配置文件）
        /// </summary>
        public void AddAllWatchers()
        {
            // Running this again over configs already watched raises their counts instead of
            // creating watchers, so a matching delete is needed for the watcher ever to be
            // removed.
            WatcherChanges(ConstConfig.allConfs);
        }

        /// <summary>
        /// 删除一批任务  监控
        /// </summary>
        /// <param name="confList"></param>
        public void DeleteWatchers(List<Config> confList)
        {
            foreach (var item in confList)
            {
                foreach (var bd in item.backupDirs)
                {
                    // A directory that could not be watched was never counted. The watcher is
                    // removed only when its last user goes.
                    int refCount;
                    if (!watchersRefCount.TryGetValue(bd.SourceDirectory, out refCount) || refCount <= 1)
                    {
                        FileSystemWatcher w;
                        if (watchers.TryGetValue(bd.SourceDirectory, out w))
                        {
                            // Raising is stopped before disposal, and both maps then drop the key
                            // even when no watcher existed for it.
                            w.EnableRaisingEvents = false;
                            w.Dispose();
                        }
                        watchers.Remove(bd.SourceDirectory);
                        watchersRefCount.Remove(bd.SourceDirectory);
                    }
                    else
                    {
                        // Example: two configs sharing a directory give a count of 2; the first
                        // delete lowers it to 1 here, and the second removes the watcher above.
                        watchersRefCount[bd.SourceDirectory] -= 1;
                    }

                }
            }
        }

        /// <summary>
        /// 删除所有监控 （一般用于配置文件被删除的情况）
        /// </summary>
        public void DeleteAllWatchers()
        {
            log.Info("配置文件被删除，停止备份");
            // Also empties the shared config list, so a later AddAllWatchers finds nothing to
            // watch until the list is filled again.
            ConstConfig.allConfs.Clear();
            watchersRefCount.Clear();
            foreach (var w in watchers.Values)
            {
                w.EnableRaisingEvents = false;
                w.Dispose();
            }
            watchers.Clear();
        }


        public void WatcherChanges(List<Config> confs)
        {
            log.Debug("为备份源目录添加监控器");
            foreach (var item in confs)
            {
                foreach (var bd in item.backupDirs)
                {
                    // Keys are compared as exact, case-sensitive strings, so two spellings of one
                    // directory get separate watchers and counts.
                    if (!watchers.Keys.ToList<String>().Contains(bd.SourceDirectory))
                    {
                        FileSystemWatcher w = new FileSystemWatcher();
                        // Setting Path throws for a missing directory: that directory is left
                        // unwatched and later directories still get their watchers.
                        try
                        {
                            w.Path = bd.SourceDirectory;
                        }
                        catch (ArgumentException ex)
                        {
                            log.Error(ex, "为备份目录{0}添加监控器失败，{1}", bd.SourceDirectory, ex.Message);
                            w.Dispose();
                            continue;
                        }
                        // Changed, Created and Deleted share fileChanged, while Renamed needs its
                        // own handler to report both old and new paths.
                        w.Changed += new FileSystemEventHandler(fileChanged);
                        w.Created += new FileSystemEventHandler(fileChanged);
                        w.Deleted += new FileSystemEventHandler(fileChanged);
                        w.Renamed += new RenamedEventHandler(fileRenamed);
                        w.EnableRaisingEvents = true;
                        w.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                        w.IncludeSubdirectories = true;
                        watchers.Add(bd.SourceDirectory, w);
                        watchersRefCount.Add(bd.SourceDirectory, 1);

                        log.Debug("为备份目录{0}添加监控器", bd.SourceDirectory);
                    }
                    else
                    {
                        // A repeated entry for the same directory, even inside one config, adds to
                        // the count instead of creating a watcher.
                        watchersRefCount[bd.SourceDirectory] += 1;
                        log.Debug("备份目录{0}监控器已存在", bd.SourceDirectory);
                    }
                }
            }
        }
        /// <summary>
        /// 文件变化时记录日志信息
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void fileChanged(Object source, FileSystemEventArgs e)
        {
            log.Debug("监控到文件变化：{0}", e.FullPath);
            String changeType = null;
            // Only the three events wired to this handler arrive here, so one of these cases
            // always sets changeType.
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Changed:
                    changeType = "修改文件";
                    break;
                case WatcherChangeTypes.Created:
                    changeType = "创建文件";
                    break;
                case WatcherChangeTypes.Deleted:
                    changeType = "删除文件";
                    break;
            }

            // source is the watcher that raised the event, and its Path decides which
            // per-directory file receives the record.
            writeChangeLogs((FileSystemWatcher)source, changeType, e.FullPath);
        }

        /// <summary>
        /// 文件重命名事件发生时记录日志信息
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void fileRenamed(Object source, RenamedEventArgs e)
        {
            log.Debug("监控到文件变化：{0}", e.FullPath);
            writeChangeLogs((FileSystemWatcher)source, "文件重命名", e.OldFullPath + " --> " + e.FullPath);
        }

        /// <summary>
        /// 写文件变化的记录
        /// </summary>
        /// <param name="source"></param>
        /// <param name="changeType"></param>
        /// <param name="fileName"></param>
        public static void writeChangeLogs(FileSystemWatcher source, String changeType, String fileName)
        {
            String changeTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The file name comes from today's date, so each day's changes go to a new
            // changes-yyyy-MM-dd.log under FileChangedLogsPath.
            String logFile = ConstConfig.FileChangedLogsPath + "changes-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

            StringBuilder content = new StringBuilder();
            //日志信息
            log.Debug("写入文件变更记录到文件{0}中", logFile);
            try
            {
                //入口需要加锁
                ConstConfig.ChangeLogLock.EnterWriteLock();

                // The line has the form [yyyy-MM-dd HH:mm:ss] [type] path followed by a newline.
                content.Append("[").Append(changeTime).Append("] [").Append(changeType).Append("] ")
                    .Append(fileName).Append(Environment.NewLine);
                File.AppendAllText(logFile, content.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                log.Error(ex, "写入文件变更日志信息过程中发生异常，异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                ConstConfig.ChangeLogLock.ExitWriteLock();
            }


            //变化的文件信息
            try
            {
                // A separate lock lets the per-directory record be written independently of the
                // daily log.
                ConstConfig.ChangedFileLock.EnterWriteLock();
                // Substring(22) drops the timestamp prefix: one bracket, 19 characters of time,
                // then a bracket and a space make 22, leaving [type] path. If the first block
                // failed before building content, Substring throws and this catch logs it.
                File.AppendAllText(getFileWithChangedFiles(source.Path), content.ToString().Substring(22), Encoding.UTF8);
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

        public static String MD5Summary(String str)
        {
            // Hashes the UTF-8 bytes of the string and hex-encodes the digest, so the same path
            // always maps to the same name.
            return BackupUtil.ToHexString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str)));
        }


        /// <summary>
        /// 获取变化文件保存文件全路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getFileWithChangedFiles(String path)
        {
            // Each watched directory gets one .dat file keyed by the MD5 of its path, so
            // differently spelled paths land in different files.
            return BackupUtil.PathCombine(ConstConfig.FileChangedHisPath, WatcherService.MD5Summary(path) + ".dat");
        }

        public Dictionary<String, FileSystemWatcher> getWatchers()
        {
            // Returns the live dictionary, so callers see later additions and removals, and any
            // change they make alters this service's state.
            return watchers;
        }
    }
}
