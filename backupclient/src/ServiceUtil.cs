/*
 * Stops or starts a Windows service by running net stop or net start with the given name; each
 * returns true only when net exits with code 0, and the command output is discarded.
 */
using System;
using backup.util;

namespace backup.client
{
    /// <summary>
    /// Windows 服务的启动与停止
    /// </summary>
    public class ServiceUtil
    {
        public static bool ServiceStop(String serviceName)
        {
            String ret;
            return BackupUtil.execCmdCommand("net", "stop " + serviceName, out ret);
        }

        public static bool ServiceStart(String serviceName)
        {
            String ret;
            return BackupUtil.execCmdCommand("net", "start " + serviceName, out ret);
        }
    }
}
