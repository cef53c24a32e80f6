/*
 * Pairs one source directory with the target directory its backups go to; a plan's backupDirs list
 * holds these pairs.
 */
using System;

namespace backup.util
{
    /// <summary>
    /// 备份源目录与目标目录
    /// </summary>
    public class DirectoriesPair
    {
        /// <summary>
        /// pathType values of ClientUtil.remoteFolderConfirm.
        /// </summary>
        public class DirType
        {
            public const int SAVE = 2;
        }

        /// <summary>
        /// Both paths are stored exactly as given, with no check that they exist or are set.
        /// </summary>
        public DirectoriesPair(String sourceDirectory, String targetDirectory)
        {
            SourceDirectory = sourceDirectory;
            TargetDirectory = targetDirectory;
        }

        public String SourceDirectory { get; set; }
        public String TargetDirectory { get; set; }
    }
}
