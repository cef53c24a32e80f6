using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace backup.util
{
    /// <summary>
    /// 备份计划。Styles are ClientUtil.getUnitType's values: 1 hour, 2 day, 3 week, 4 month.
    /// </summary>
    public class Config
    {
        public Config()
        {
        }

        /// <summary>
        /// Rebuilds a plan from the name/value pairs of a change. The values may have crossed the
        /// pipe as JSON, so each is converted to its member's type.
        /// </summary>
        public Config(ConfigChangeInfo ccInfo)
        {
            foreach (object[] pair in ccInfo.getChangeContentList())
            {
                string name = (string)pair[0];
                PropertyInfo pi = GetType().GetProperty(name);
                FieldInfo fi = GetType().GetField(name);
                if (pi != null && pi.CanWrite)
                {
                    pi.SetValue(this, ToType(pair[1], pi.PropertyType));
                }
                else if (fi != null)
                {
                    fi.SetValue(this, ToType(pair[1], fi.FieldType));
                }
            }
        }

        private static object ToType(object value, Type type)
        {
            return value == null ? null : JToken.FromObject(value).ToObject(type);
        }

        public String Name { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// 开始时间：此前不执行任何备份
        /// </summary>
        public DateTime StartTime { get; set; }

        public List<DirectoriesPair> backupDirs = new List<DirectoriesPair>();

        public bool FullBackupOpened { get; set; }
        public int FullBackupStyle { get; set; }
        /// <summary>
        /// 每隔几天（按天）
        /// </summary>
        public int FullBackupFrequencyPerDay { get; set; }
        /// <summary>
        /// 每天的备份时间，"HH:mm"
        /// </summary>
        public List<String> FullDayBackupTimeList { get; set; } = new List<String>();
        /// <summary>
        /// 每周的备份日，0 为星期日
        /// </summary>
        public List<int> FullBackupWeekList { get; set; } = new List<int>();
        /// <summary>
        /// 每月的第几天
        /// </summary>
        public int FullBackupFrequencyPerMonth { get; set; }

        public bool IncBackupOpened { get; set; }
        public int IncBackupStyle { get; set; }
        public int IncHourBackupFrequency { get; set; }
        public int IncDayBackupFrequency { get; set; }
        public int IncMonthBackupFrequency { get; set; }

        [JsonIgnore]
        public IEnumerator<DateTime> NextFullBackupTimeEnum { get; set; }
        [JsonIgnore]
        public IEnumerator<DateTime> NextIncBackupTimeEnum { get; set; }

        /// <summary>
        /// The coming full backup time. Once that time is not after now, the enumerator moves on,
        /// so each due time is handed out as due only once.
        /// </summary>
        public DateTime NextFullBackupTime(DateTime now)
        {
            return NextTime(NextFullBackupTimeEnum, now);
        }

        public DateTime NextIncBackupTime(DateTime now)
        {
            return NextTime(NextIncBackupTimeEnum, now);
        }

        private static DateTime NextTime(IEnumerator<DateTime> times, DateTime now)
        {
            DateTime next = times.Current;
            if (next <= now)
            {
                times.MoveNext();
            }
            return next;
        }
    }
}
