/*
 * Copies source directories into folders named with a timestamp under each target's full or add
 * subfolder. It turns a change log into U| and D| entries for incremental runs and deletes backup
 * folders older than the configured keep days. It also computes each Config's next full and
 * incremental times as lazy enumerators, saves configs and global settings as indented UTF-8 JSON,
 * appends daily operation logs and runs external commands such as net use. Folder names from both
 * backup kinds follow the name-plus-14-digit form that cleanBackupFile matches, and all paths are
 * joined with a backslash by PathCombine.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace backup.util
{
    /// <summary>
    /// 备份执行、配置保存、日志与命令执行的公共方法（客户端与服务端共用）
    /// </summary>
    public class BackupUtil
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Makes appends to the operation log from different threads of this process take turns.
        /// </summary>
        private static readonly object oprLogLock = new object();

        /// <summary>
        /// 全量备份：每个源目录复制到 目标目录\full\源目录名-yyyyMMddHHmmss
        /// </summary>
        public static bool execFullBackup(Config conf)
        {
            bool result = true;
            string time = DateTime.Now.ToString("yyyyMMddHHmmss");
            foreach (DirectoriesPair pair in conf.backupDirs)
            {
                try
                {
                    // With source D:\data\ and target E:\bak the folder is E:\bak\full\data-<14
                    // digits>, because LastName drops the trailing separator.
                    copyFiles(pair.SourceDirectory, PathCombine(PathCombine(pair.TargetDirectory, "full"), LastName(pair.SourceDirectory) + "-" + time));
                }
                catch (Exception e)
                {
                    log.Error(e, "全量备份{0}失败，{1}", pair.SourceDirectory, e.Message);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 增量备份：每个源目录中仍然存在的变更文件（U|路径）复制到
        /// 目标目录\add\源目录名-yyyyMMddHHmmss\相对路径；删除（D|路径）无需复制。
        /// </summary>
        public static bool execIncBackup(Config conf, Dictionary<String, List<String>> changedFiles)
        {
            bool result = true;
            string time = DateTime.Now.ToString("yyyyMMddHHmmss");
            foreach (DirectoriesPair pair in conf.backupDirs)
            {
                List<String> files;
                // A source directory with no entry in changedFiles is skipped and does not change
                // the result.
                if (!changedFiles.TryGetValue(pair.SourceDirectory, out files))
                {
                    continue;
                }
                // Trailing separators are trimmed so that the prefix test below lines up on the
                // character after the source path.
                string source = pair.SourceDirectory.TrimEnd('\\', '/');
                string target = PathCombine(PathCombine(pair.TargetDirectory, "add"), LastName(source) + "-" + time);
                try
                {
                    // Only U| entries are copied, with the two-character prefix removed; D|
                    // entries are ignored because deletions need no copy.
                    foreach (String item in files.Where(f => f.StartsWith("U|")).Select(f => f.Substring(2)))
                    {
                        // Keeps only paths strictly inside source. With source D:\data,
                        // D:\data\x\y.txt passes because the next character is a backslash,
                        // D:\database\f fails on 'b', and D:\data itself fails the length test.
                        if (item.Length <= source.Length || !item.StartsWith(source) || (item[source.Length] != '\\' && item[source.Length] != '/'))
                        {
                            continue;
                        }
                        // Continuing the example, the relative part x\y.txt lands at
                        // E:\bak\add\data-<time>\x\y.txt.
                        string dest = PathCombine(target, item.Substring(source.Length + 1));
                        // A path that now exists as neither a directory nor a file is skipped
                        // silently.
                        if (Directory.Exists(item))
                        {
                            copyFiles(item, dest);
                        }
                        else if (File.Exists(item))
                        {
                            // PathCombine always joins with a backslash, so the separators are
                            // mapped to the platform separator before GetDirectoryName extracts
                            // the parent folder to create.
                            Directory.CreateDirectory(Path.GetDirectoryName(dest.Replace('\\', Path.DirectorySeparatorChar)));
                            File.Copy(item, dest, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception stops the remaining files of this pair only; later pairs are
                    // still processed.
                    log.Error(e, "增量备份{0}失败，{1}", pair.SourceDirectory, e.Message);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 清理各备份计划中超过保留天数的全量与增量备份目录，返回被删除的目录
        /// </summary>
        public static List<String> cleanBackupFile()
        {
            List<String> deleted = new List<String>();
            string days;
            // Without a keep-days setting nothing is deleted and an empty list is returned; a
            // value that is not an integer throws from Convert.ToInt32.
            if (!ConstConfig.appConfs.TryGetValue(ConstConfig.CONST_KEEP_DAYS, out days))
            {
                return deleted;
            }
            // The cutoff uses the same 14-digit yyyyMMddHHmmss form as the folder names, so an
            // ordinal comparison of the two strings matches chronological order.
            string limit = DateTime.Now.AddDays(-Convert.ToInt32(days)).ToString("yyyyMMddHHmmss");
            foreach (DirectoriesPair pair in ConstConfig.allConfs.SelectMany(c => c.backupDirs))
            {
                // Only folders named exactly name-plus-14-digits for this source are candidates;
                // other folders under full or add are never touched.
                Regex backupName = new Regex("^" + Regex.Escape(LastName(pair.SourceDirectory)) + "-([0-9]{14})$");
                foreach (string kind in new string[] { "full", "add" })
                {
                    DirectoryInfo dir = new DirectoryInfo(PathCombine(pair.TargetDirectory, kind));
                    if (!dir.Exists)
                    {
                        continue;
                    }
                    foreach (DirectoryInfo backup in dir.GetDirectories())
                    {
                        Match m = backupName.Match(backup.Name);
                        // Example: with 7 keep days, a folder whose stamp is earlier than seven
                        // days before now compares lower than limit and is deleted recursively.
                        if (m.Success && String.CompareOrdinal(m.Groups[1].Value, limit) < 0)
                        {
                            string path = PathCombine(dir.FullName, backup.Name);
                            Directory.Delete(path, true);
                            deleted.Add(path);
                        }
                    }
                }
            }
            return deleted;
        }

        /// <summary>
        /// 将源目录复制到目标目录
        /// </summary>
        public static void execCopy(DirectoriesPair pair)
        {
            // Copies the whole tree straight into TargetDirectory, with no full or add subfolder
            // and no timestamp.
            copyFiles(pair.SourceDirectory, pair.TargetDirectory);
        }

        /// <summary>
        /// 复制目录树，覆盖已有文件
        /// </summary>
        public static void copyFiles(String sourceDir, String targetDir)
        {
            DirectoryInfo source = new DirectoryInfo(sourceDir);
            Directory.CreateDirectory(targetDir);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(PathCombine(targetDir, file.Name), true);
            }
            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                copyFiles(dir.FullName, PathCombine(targetDir, dir.Name));
            }
        }

        /// <summary>
        /// 读取增量备份需要备份的文件清单
        /// </summary>
        /// <param name="srcName">一个源目录的变更文件清单</param>
        public static List<String> ReadChangedFiles(String srcName)
        {
            List<String> changedFiles = new List<String>();
            // The .go file is the change log taken aside for reading, which leaves srcName free to
            // be written again.
            String targetName = srcName + ".go";
            // Set only when this call's own rename succeeds, so a .go file left from an earlier
            // run is neither moved nor read here.
            bool needRead = false;
            //将变更记录文件重命名为待读取的文件
            if (File.Exists(srcName) && !File.Exists(targetName))
            {
                try
                {
                    // The rename is done while holding ConstConfig.ChangedFileLock's write lock,
                    // so no other holder of that lock can run during the move.
                    ConstConfig.ChangedFileLock.EnterWriteLock();
                    File.Move(srcName, targetName);
                    needRead = true;
                }
                catch (Exception ex)
                {
                    log.Error(ex, "重命名文件变更日志异常，" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    ConstConfig.ChangedFileLock.ExitWriteLock();
                }
            }
            if (File.Exists(targetName) & needRead)
            {
                String[] logs = File.ReadAllLines(targetName);
                log.Debug(String.Format("读取到的增量备份变更记录数：{0}", logs.Length));
                foreach (String line in logs)
                {
                    // Lines look like "[operation] path"; lines that do not start with '[' are
                    // ignored.
                    if (line.StartsWith("["))
                    {
                        int index = line.IndexOf("]");
                        String oprType = line.Substring(1, index - 1);
                        // index+2 skips the "]" and the single space after it. For "[创建文件]
                        // D:\data\a.txt" the type is 创建文件 and the path is D:\data\a.txt.
                        String fileName = line.Substring(index + 2);
                        // Later entries win: every kind of operation first removes any earlier U|
                        // or D| entry for the same path, so each path normally ends with its most
                        // recent action.
                        if (oprType.Equals("创建文件"))
                        {
                            removeOldOpr(changedFiles, fileName);
                            changedFiles.Add(string.Concat("U|", fileName));
                        }
                        else if (oprType.Equals("修改文件"))
                        {
                            // A modification is recorded only if the path is a file at read time;
                            // modifications of directories or of paths already gone are dropped.
                            if(BackupUtil.FileType(fileName) == backup.util.FileType.FILE)
                            {
                                removeOldOpr(changedFiles, fileName);
                                changedFiles.Add(string.Concat("U|", fileName));
                            }
                        }
                        else if (oprType.Equals("删除文件"))
                        {
                            removeOldOpr(changedFiles, fileName);
                            changedFiles.Add(string.Concat("D|", fileName));
                        }
                        else if (oprType.Equals("文件重命名"))
                        {
                            // A rename line carries "old --> new"; index+5 skips the five
                            // characters of " --> ". A line without the arrow at a position above
                            // 0 is ignored.
                            index =fileName.IndexOf(" --> ");
                            if (index > 0)
                            {
                                String oldFileName = fileName.Substring(0, index);
                                String currentFileName = fileName.Substring(index + 5);
                                removeOldOpr(changedFiles, oldFileName);
                                // The old name becomes a deletion and the new name an update, so
                                // the renamed file is copied under its new path.
                                changedFiles.Add(string.Concat("D|", oldFileName));
                                changedFiles.Add(string.Concat("U|", currentFileName));
                            }
                        }
                    }
                }
            }
            log.Debug("本次增量备份的变更内容为：" + JsonConvert.SerializeObject(changedFiles));
            return changedFiles;
        }

        /// <summary>
        /// Removes one U| entry and one D| entry for this path; List.Remove drops only the first
        /// match of each.
        /// </summary>
        private static void removeOldOpr(List<String> oprList, String fileName)
        {
            //删除之前的待执行此操作，因为文件已经被重建，重命名，或者删除，原先的操作失效
            if (oprList.Contains(string.Concat("U|", fileName)))
            {
                oprList.Remove(string.Concat("U|", fileName));
            }
            if (oprList.Contains(string.Concat("D|", fileName)))
            {
                oprList.Remove(string.Concat("D|", fileName));
            }
        }

        /// <summary>
        /// Full times are computed before incremental times, and each result is stored on the
        /// Config.
        /// </summary>
        public static void computeNextBackupTime(Config conf, DateTime now)
        {
            computeNextFullBackupTime(conf, now);
            computeNextIncBackupTime(conf, now);
        }

        /// <summary>
        /// 计算全量备份的后续执行时间；未开启或没有可执行的时间时为 null
        /// </summary>
        public static void computeNextFullBackupTime(Config conf, DateTime now)
        {
            conf.NextFullBackupTimeEnum = conf.FullBackupOpened ? Started(FullBackupTimes(conf, now)) : null;
        }

        /// <summary>
        /// 计算增量备份的后续执行时间；未开启或没有可执行的时间时为 null
        /// </summary>
        public static void computeNextIncBackupTime(Config conf, DateTime now)
        {
            conf.NextIncBackupTimeEnum = conf.IncBackupOpened ? Started(IncBackupTimes(conf, now)) : null;
        }

        /// <summary>
        /// Advances to the first element so that Current already holds the next time. An empty
        /// sequence gives null, which the scheduler reads as no schedule.
        /// </summary>
        private static IEnumerator<DateTime> Started(IEnumerable<DateTime> times)
        {
            IEnumerator<DateTime> e = times.GetEnumerator();
            return e.MoveNext() ? e : null;
        }

        /// <summary>
        /// Full backup times from max(now, StartTime) on: style 2 every FullBackupFrequencyPerDay
        /// days counted from StartTime's day, style 3 on the weekdays of FullBackupWeekList, style 4
        /// on day FullBackupFrequencyPerMonth of each month; each day at every time of
        /// FullDayBackupTimeList.
        /// </summary>
        private static IEnumerable<DateTime> FullBackupTimes(Config conf, DateTime now)
        {
            // Times are produced from the later of now and StartTime, so a Config that has not
            // started yet begins at StartTime.
            DateTime from = now > conf.StartTime ? now : conf.StartTime;
            List<TimeSpan> times = conf.FullDayBackupTimeList.Select(t => TimeSpan.Parse(t)).OrderBy(t => t).ToList();
            // Without any time of day, or with a style other than 2, 3 or 4, or with a parameter
            // out of range, the loop never runs, the sequence is empty and the result is null.
            bool valid = times.Count > 0 && (conf.FullBackupStyle == 2 && conf.FullBackupFrequencyPerDay > 0
                || conf.FullBackupStyle == 3 && conf.FullBackupWeekList.Count > 0
                || conf.FullBackupStyle == 4 && conf.FullBackupFrequencyPerMonth >= 1 && conf.FullBackupFrequencyPerMonth <= 31);
            for (DateTime day = from.Date; valid; day = day.AddDays(1))
            {
                // Style 2 example: with frequency 3, days 0, 3, 6 and so on after StartTime's date
                // are due. Style 3 compares against DayOfWeek, where Sunday is 0. Style 4 skips
                // months that lack the given day, so 31 skips 30-day months.
                bool due = conf.FullBackupStyle == 2 ? (day - conf.StartTime.Date).Days % conf.FullBackupFrequencyPerDay == 0
                    : conf.FullBackupStyle == 3 ? conf.FullBackupWeekList.Contains((int)day.DayOfWeek)
                    : day.Day == conf.FullBackupFrequencyPerMonth;
                foreach (TimeSpan time in times)
                {
                    // On the first day, times of day already earlier than from are skipped; later
                    // days yield every listed time in ascending order.
                    if (due && day + time >= from)
                    {
                        yield return day + time;
                    }
                }
            }
        }

        /// <summary>
        /// Incremental backup times: every IncHourBackupFrequency hours (style 1),
        /// IncDayBackupFrequency days (2) or IncMonthBackupFrequency months (4), counted from
        /// StartTime, from now on.
        /// </summary>
        private static IEnumerable<DateTime> IncBackupTimes(Config conf, DateTime now)
        {
            // Each candidate is StartTime plus k steps, not the previous time plus one step, so
            // month steps do not drift. A style other than 1, 2 or 4, or a frequency of zero or
            // less, leaves step null and the sequence empty.
            Func<int, DateTime> step = conf.IncBackupStyle == 1 && conf.IncHourBackupFrequency > 0 ? k => conf.StartTime.AddHours((double)k * conf.IncHourBackupFrequency)
                : conf.IncBackupStyle == 2 && conf.IncDayBackupFrequency > 0 ? k => conf.StartTime.AddDays((double)k * conf.IncDayBackupFrequency)
                : conf.IncBackupStyle == 4 && conf.IncMonthBackupFrequency > 0 ? k => conf.StartTime.AddMonths(k * conf.IncMonthBackupFrequency)
                : (Func<int, DateTime>)null;
            for (int k = 0; step != null; k++)
            {
                // Example: StartTime 08:00 with a 6-hour step and now at 15:00 gives 08:00 and
                // 14:00 (skipped), then 20:00 as the first value yielded, followed by every later
                // step.
                if (step(k) >= now)
                {
                    yield return step(k);
                }
            }
        }

        /// <summary>
        /// 保存备份计划到配置文件
        /// </summary>
        public static bool saveBackupConfig(List<Config> confs, out String err)
        {
            err = "";
            // The whole list overwrites the file each time; a write exception is not caught and
            // reaches the caller, and a normal return always gives true with an empty err.
            File.WriteAllText(ConstConfig.confFile, JsonConvert.SerializeObject(confs, Formatting.Indented), Encoding.UTF8);
            return true;
        }

        public static bool saveBackupConfig(List<Config> confs)
        {
            String err;
            return saveBackupConfig(confs, out err);
        }

        /// <summary>
        /// 保存全局配置
        /// </summary>
        public static void writeGlobalConf(Dictionary<String, String> appConfs)
        {
            File.WriteAllText(ConstConfig.globalConfFile, JsonConvert.SerializeObject(appConfs, Formatting.Indented), Encoding.UTF8);
        }

        /// <summary>
        /// 记录操作日志，每天一个文件
        /// </summary>
        public static void writeOprLogs(String oprName, String oprType, String oprDesc)
        {
            // The file name uses the current date, so each day goes to its own file such as
            // oprlogs\opr-yyyy-MM-dd.log under BasePath.
            string logFile = PathCombine(ConstConfig.BasePath, @"oprlogs\opr-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            string line = String.Format("[{0}] [{1}] [{2}] {3}{4}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), oprName, oprType, oprDesc, Environment.NewLine);
            lock (oprLogLock)
            {
                // The folder is created on every call inside the lock, so the first write of a new
                // install or day succeeds.
                Directory.CreateDirectory(PathCombine(ConstConfig.BasePath, "oprlogs"));
                File.AppendAllText(logFile, line, Encoding.UTF8);
            }
        }

        public static void writeFile(String path, String content)
        {
            File.WriteAllText(path, content, Encoding.UTF8);
        }

        /// <summary>
        /// 读取文本文件；失败时返回 null，info 为错误信息
        /// </summary>
        public static String readFile(String path, out String info)
        {
            try
            {
                info = "";
                return File.ReadAllText(path, Encoding.UTF8);
            }
            catch (Exception e)
            {
                info = e.Message;
                return null;
            }
        }

        /// <summary>
        /// ret receives the combined output, or the exception message if the process could not be
        /// started; standard output alone is discarded.
        /// </summary>
        public static bool execCmdCommand(String cmd, String args, out String ret)
        {
            String rsInfo;
            return execCmdCommand(cmd, args, out ret, out rsInfo);
        }

        /// <summary>
        /// 执行命令并等待结束，退出码为 0 时成功。rsInfo 为标准输出，rsStr 为失败时记录的信息。
        /// </summary>
        public static bool execCmdCommand(String cmd, String args, out String rsStr, out String rsInfo)
        {
            rsStr = "";
            rsInfo = "";
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(cmd, args);
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    // Standard error is read in the background while standard output is read here,
                    // so the child cannot block on a full pipe; Result is taken only after the
                    // process exits.
                    var error = p.StandardError.ReadToEndAsync();
                    rsInfo = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    // rsStr is standard output followed by standard error.
                    rsStr = rsInfo + error.Result;
                    if (p.ExitCode != 0)
                    {
                        log.Error("执行命令失败：{0} {1}，{2}", cmd, args, rsStr);
                    }
                    return p.ExitCode == 0;
                }
            }
            catch (Exception e)
            {
                log.Error(e, "执行命令异常：{0} {1}，{2}", cmd, args, e.Message);
                rsStr = e.Message;
                return false;
            }
        }

        /// <summary>
        /// 连接网络共享：net use 路径 密码 /user:用户
        /// </summary>
        public static bool CreateRemoteConnection(String uri, String userName, String password, out String err)
        {
            // Each value is wrapped in double quotes so spaces in the path, password or user name
            // stay one argument. The result is true only when net use exits with code 0.
            return execCmdCommand("net", "use \"" + uri + "\" \"" + password + "\" /user:\"" + userName + "\"", out err);
        }

        /// <summary>
        /// 以一个 \ 连接两段路径
        /// </summary>
        public static String PathCombine(String path1, String path2)
        {
            // PathCombine("E:\bak\", "\full") gives E:\bak\full: exactly one backslash joins the
            // two parts whatever separators they end or start with.
            return path1.TrimEnd('\\', '/') + @"\" + path2.TrimStart('\\', '/');
        }

        public static String ToHexString(byte[] bytes)
        {
            // Lowercase hex with no separators; bytes 0x0A and 0xFF give "0aff".
            return BitConverter.ToString(bytes).Replace("-", "").ToLower();
        }

        public static FileType FileType(String path)
        {
            // A file is checked first; a path that is neither a file nor a directory gives
            // NOT_EXIST.
            return File.Exists(path) ? backup.util.FileType.FILE
                : Directory.Exists(path) ? backup.util.FileType.DIRECTORY : backup.util.FileType.NOT_EXIST;
        }

        /// <summary>
        /// 目录的最后一级名称（\ 与 / 均可作分隔符）
        /// </summary>
        private static String LastName(String dir)
        {
            dir = dir.TrimEnd('\\', '/');
            // Example: D:\data\ is trimmed to D:\data and gives data; a string with no separator
            // is returned whole, because LastIndexOfAny returns -1.
            return dir.Substring(dir.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }
    }
}
