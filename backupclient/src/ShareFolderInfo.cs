/*
 * Plain holder for one shared folder, its local and target paths, and the login and share URI used
 * on the target server; TransferUserForm fills the last three.
 */
using System;

namespace backup.client
{
    /// <summary>
    /// 共享目录及其迁移到目标服务器的信息
    /// </summary>
    public class ShareFolderInfo
    {
        public String SFName { get; set; }
        public String SFPath { get; set; }
        public String SFTargetPath { get; set; }
        public String LoginUserName { get; set; }
        public String LoginPassword { get; set; }
        /// <summary>
        /// 目标服务器上的共享路径 \\地址\共享名
        /// </summary>
        public String RemoteUri { get; set; }
    }
}
