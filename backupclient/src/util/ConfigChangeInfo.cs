using System;
using System.Collections.Generic;

namespace backup.util
{
    /// <summary>
    /// 备份计划变更信息，由客户端经管道以 JSON 发送给服务端。
    /// Type: 1 add, 2 modify (Index), 3 delete (Indexes), 4 enable/disable (Indexes), 5 delete all.
    /// </summary>
    public class ConfigChangeInfo
    {
        public int Type { get; set; }
        public int Index { get; set; }
        public List<int> Indexes { get; set; }
        /// <summary>
        /// [name, value] pairs; public so that they cross the pipe.
        /// </summary>
        public List<object[]> ChangeContent { get; set; } = new List<object[]>();

        public void addChangeContent(String name, object value)
        {
            ChangeContent.Add(new object[] { name, value });
        }

        public List<object[]> getChangeContentList()
        {
            return ChangeContent;
        }
    }
}
