using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;

namespace backup.util
{
    /// <summary>
    /// Paths, plans and settings that the client and the service share. Both programs sit in one
    /// install folder, so both read and write the same files.
    /// </summary>
    public class ConstConfig
    {
        /// <summary>
        /// 安装目录
        /// </summary>
        public static String BasePath;
        /// <summary>
        /// 备份计划文件（JSON）
        /// </summary>
        public static String confFile;
        /// <summary>
        /// 全局配置文件（用户、备份保留天数）
        /// </summary>
        public static String globalConfFile;
        /// <summary>
        /// 文件变更日志目录，以分隔符结尾
        /// </summary>
        public static String FileChangedLogsPath;
        /// <summary>
        /// 各源目录的变更文件清单目录
        /// </summary>
        public static String FileChangedHisPath;

        public static List<Config> allConfs = new List<Config>();
        public static Dictionary<String, String> appConfs = new Dictionary<String, String>();

        /// <summary>
        /// appConfs key prefix of a user; the value is "1|md5" for an admin, "0|md5" otherwise.
        /// </summary>
        public const String CONST_USER = "user.";
        /// <summary>
        /// appConfs key of the number of days a backup is kept.
        /// </summary>
        public const String CONST_KEEP_DAYS = "KeepDays";

        public static String ServerPipeName = "backupServerPipe";
        public static String ClientPipeName = "backupClientPipe";
        public static String ClientProcessName = "backupclient";
        public static NamedPipeServerStream PipeServer;

        public static ReaderWriterLockSlim ChangeLogLock = new ReaderWriterLockSlim();
        public static ReaderWriterLockSlim ChangedFileLock = new ReaderWriterLockSlim();

        /// <summary>
        /// 初始化配置：null 表示程序所在目录
        /// </summary>
        public static void InitConfig(string basePath)
        {
            BasePath = basePath ?? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            confFile = BackupUtil.PathCombine(BasePath, @"conf\backupconfig.json");
            globalConfFile = BackupUtil.PathCombine(BasePath, "global.conf");
            FileChangedLogsPath = BackupUtil.PathCombine(BasePath, @"changes\logs") + @"\";
            FileChangedHisPath = BackupUtil.PathCombine(BasePath, @"changes\files");
            Directory.CreateDirectory(BackupUtil.PathCombine(BasePath, "conf"));
            Directory.CreateDirectory(FileChangedLogsPath);
            Directory.CreateDirectory(FileChangedHisPath);

            allConfs = File.Exists(confFile) ? JsonConvert.DeserializeObject<List<Config>>(File.ReadAllText(confFile)) : null;
            allConfs = allConfs ?? new List<Config>();
            appConfs = File.Exists(globalConfFile) ? JsonConvert.DeserializeObject<Dictionary<String, String>>(File.ReadAllText(globalConfFile)) : null;
            appConfs = appConfs ?? new Dictionary<String, String>();
        }
    }
}
