/*
 * Holds one operation log entry: its time, name, type and description.
 */
using System;

namespace backup.util
{
    /// <summary>
    /// 操作日志
    /// </summary>
    public class OperationLog
    {
        public DateTime OprTime { get; set; }
        public String OprName { get; set; }
        public String OprType { get; set; }
        public String OprDesc { get; set; }
    }
}
