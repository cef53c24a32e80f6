/*
 * Renders a plan's directory pairs as text for logs, one "source -> target" entry per pair, joined
 * by the separator.
 */
using System;
using System.Linq;

namespace backup.util
{
    public class LogUtil
    {
        /// <summary>
        /// 备份目录对的文字描述，如 "C:\a -> D:\bak,C:\b -> D:\bak"
        /// </summary>
        public static String BuildBackupDirAsString(Config conf, String separator)
        {
            // A plan with no pairs yields an empty string.
            return String.Join(separator, conf.backupDirs.Select(p => p.SourceDirectory + " -> " + p.TargetDirectory));
        }
    }
}
