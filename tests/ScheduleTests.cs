/*
 * Checks how BackupUtil computes upcoming backup times for a plan: each compute call gives the
 * Config an enumerator of times, already positioned on the first time at or after the given
 * moment, and NextFullBackupTime returns the current due time. The tests fix Now and use these
 * style numbers: full style 2 repeats every N days at listed times, 3 runs on listed weekdays and
 * 4 on a day of the month, while incremental style 1 counts hours, 2 days and 4 months from
 * StartTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using backup.util;
using Xunit;

namespace tests
{
    public class ScheduleTests
    {
        private static readonly DateTime Now = new DateTime(2026, 12, 14, 10, 0, 0); // a Monday

        /// <summary>
        /// Starts with Current without calling MoveNext, relying on the compute call having
        /// positioned the enumerator; returns fewer items if the sequence ends.
        /// </summary>
        private static List<DateTime> Take(IEnumerator<DateTime> times, int count)
        {
            List<DateTime> list = new List<DateTime>() { times.Current };
            while (list.Count < count && times.MoveNext())
            {
                list.Add(times.Current);
            }
            return list;
        }

        private static Config Full(int style, DateTime start, params string[] times)
        {
            Config conf = new Config() { FullBackupOpened = true, FullBackupStyle = style, StartTime = start };
            conf.FullDayBackupTimeList = times.ToList();
            return conf;
        }

        [Fact]
        public void FullBackupTimesOfEachStyleStartNoEarlierThanStartTime()
        {
            // Start is 09:00 the day after Now, every 2 days at 08:00 and 20:00: 08:00 on the
            // start day is before the start, so the times are 20:00 that day, then 08:00 and 20:00
            // two days later.
            Config days = Full(2, new DateTime(2026, 12, 15, 9, 0, 0), "08:00", "20:00");
            days.FullBackupFrequencyPerDay = 2;
            BackupUtil.computeNextFullBackupTime(days, Now);
            Assert.Equal(new[] { new DateTime(2026, 12, 15, 20, 0, 0), new DateTime(2026, 12, 17, 8, 0, 0), new DateTime(2026, 12, 17, 20, 0, 0) },
                Take(days.NextFullBackupTimeEnum, 3));

            // Starting a year back means only Now limits the times. Weekdays 0 and 1 are Sunday
            // and Monday: Monday 07:30 has passed at 10:00, so the next times are the coming
            // Sunday and the Monday after it.
            Config weeks = Full(3, Now.AddYears(-1), "07:30");
            weeks.FullBackupWeekList = new List<int>() { 0, 1 };
            BackupUtil.computeNextFullBackupTime(weeks, Now);
            Assert.Equal(new[] { new DateTime(2026, 12, 20, 7, 30, 0), new DateTime(2026, 12, 21, 7, 30, 0) }, Take(weeks.NextFullBackupTimeEnum, 2));

            // Day 31 at 23:00, computed from 23:30 on a 31st: that day's time has passed, and
            // February and April have no 31st, so March and May follow.
            Config months = Full(4, Now.AddYears(-1), "23:00");
            months.FullBackupFrequencyPerMonth = 31;
            BackupUtil.computeNextFullBackupTime(months, new DateTime(2027, 1, 31, 23, 30, 0));
            Assert.Equal(new[] { new DateTime(2027, 3, 31, 23, 0, 0), new DateTime(2027, 5, 31, 23, 0, 0) }, Take(months.NextFullBackupTimeEnum, 2));
        }

        [Fact]
        public void IncrementalTimesCountFromStartTime()
        {
            // Every 5 hours from 23:00 the day before: 04:00, 09:00 and 14:00, so the first time
            // not before 10:00 is 14:00, then 19:00.
            Config conf = new Config() { IncBackupOpened = true, IncBackupStyle = 1, IncHourBackupFrequency = 5, StartTime = new DateTime(2026, 12, 13, 23, 0, 0) };
            BackupUtil.computeNextIncBackupTime(conf, Now);
            Assert.Equal(new[] { new DateTime(2026, 12, 14, 14, 0, 0), new DateTime(2026, 12, 14, 19, 0, 0) }, Take(conf.NextIncBackupTimeEnum, 2));

            conf.IncBackupStyle = 4;
            conf.IncMonthBackupFrequency = 1;
            // Monthly from a 31st: November has no 31st, so the first time after Now falls in
            // December and the next in January.
            conf.StartTime = new DateTime(2026, 10, 31, 1, 0, 0);
            BackupUtil.computeNextIncBackupTime(conf, Now);
            Assert.Equal(new[] { new DateTime(2026, 12, 31, 1, 0, 0), new DateTime(2027, 1, 31, 1, 0, 0) }, Take(conf.NextIncBackupTimeEnum, 2));

            conf.IncBackupStyle = 2;
            conf.IncDayBackupFrequency = 3;
            // A start after Now is itself the first time, then every 3 days.
            conf.StartTime = Now.AddHours(1);
            BackupUtil.computeNextIncBackupTime(conf, Now);
            Assert.Equal(new[] { Now.AddHours(1), Now.AddHours(1).AddDays(3) }, Take(conf.NextIncBackupTimeEnum, 2));
        }

        [Fact]
        public void ClosedOrUnschedulablePlansHaveNoTimes()
        {
            Config closed = Full(2, Now, "08:00");
            closed.FullBackupFrequencyPerDay = 1;
            closed.FullBackupOpened = false;
            // A closed full backup and an unopened incremental both leave their enumerators null.
            BackupUtil.computeNextBackupTime(closed, Now);
            Assert.Null(closed.NextFullBackupTimeEnum);
            Assert.Null(closed.NextIncBackupTimeEnum);

            // Weekly style with no weekdays listed has no times at all.
            Config noWeekday = Full(3, Now, "08:00");
            BackupUtil.computeNextFullBackupTime(noWeekday, Now);
            Assert.Null(noWeekday.NextFullBackupTimeEnum);
        }

        [Fact]
        public void EachDueTimeIsHandedOutOnce()
        {
            Config conf = Full(2, Now.AddDays(-10), "10:00", "10:01");
            conf.FullBackupFrequencyPerDay = 1;
            // Daily at 10:00 and 10:01, computed 20 seconds before 10:00.
            BackupUtil.computeNextFullBackupTime(conf, Now.AddSeconds(-20));
            // BackupService.TimerTasks: a 5 s tick runs a backup when the time is 0 to 30 s past.
            int runs = 0;
            for (DateTime tick = Now.AddSeconds(-20); tick < Now.AddMinutes(2); tick = tick.AddSeconds(5))
            {
                // Each tick asks for the current due time; a time once handed out gives way to the
                // next, so 10:00 and 10:01 each count once and the next time is 10:00 the
                // following day.
                double difTime = (tick - conf.NextFullBackupTime(tick)).TotalSeconds;
                if (difTime >= 0 && difTime < 30)
                {
                    runs++;
                }
            }
            Assert.Equal(2, runs);
            Assert.Equal(Now.AddDays(1), conf.NextFullBackupTime(Now.AddMinutes(2)));
        }
    }
}
