/*
 * Reports whether any process with the given name is running, by asking the system for processes
 * by that name.
 */
using System;
using System.Diagnostics;

namespace backup.util
{
    public class CommonUtil
    {
        /// <summary>
        /// 指定名称的进程是否在运行
        /// </summary>
        public static bool ProcessExist(String processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }
    }
}
