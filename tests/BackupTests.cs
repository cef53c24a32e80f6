/*
 * Exercises the backup client end to end on real temporary directories: full and incremental
 * backups fed by the watcher's change list, parsing of that list, failure reporting, nightly
 * cleanup of expired backups, restore through the dialog, and a plan's round trip as change-info
 * JSON. Each test gets its own TestEnv, which supplies paths, files, captured logs and dialog
 * messages. Some tests also use static state, ConstConfig.allConfs and
 * ConstConfig.ChangedFileLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using backup.client;
using backup.client.backupexec;
using backup.util;
using Newtonsoft.Json;
using Xunit;

namespace tests
{
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test has a fresh TestEnv, which
        /// Dispose releases afterwards.
        /// </summary>
        private readonly TestEnv env = new TestEnv();

        public void Dispose()
        {
            env.Dispose();
        }

        /// <summary>
        /// Single throws unless there is exactly one subdirectory, so a backup that made none or
        /// several fails the test.
        /// </summary>
        private static string Only(string dir)
        {
            return Directory.GetDirectories(dir).Single();
        }

        [Fact]
        public void FullBackupThenIncrementalFromTheWatchersChangeList()
        {
            string src = env.MakeDir("src", "a.txt", "old.txt", @"sub/b.txt");
            string bak = env.Path2("bak");
            Config conf = TestEnv.Plan(src, bak);
            ConstConfig.allConfs.Add(conf);

            Assert.True(ClientBackupUtil.execFullBackup(conf));
            string full = Only(Path.Combine(bak, "full"));
            // The name must be a plan name, a dash and a yyyyMMddHHmmss stamp, e.g.
            // bak\full\src-20261201010101; separators become backslashes because the pattern is
            // written for Windows paths.
            Assert.Matches(@"^(.*)\\(full|add)\\([^\\]*)-20([0-9]{12})", bak.Replace('/', '\\') + @"\full\" + Path.GetFileName(full));
            // The copied file keeps its content, which matches its relative path.
            Assert.Equal("sub/b.txt", File.ReadAllText(Path.Combine(full, "sub", "b.txt")));

            // The watcher starts before the edits so that it records them.
            WatcherService watcher = new WatcherService();
            File.WriteAllText(Path.Combine(src, "sub", "new.txt"), "new");
            File.Delete(Path.Combine(src, "old.txt"));
            string list = WatcherService.getFileWithChangedFiles(src);
            // Watcher events arrive asynchronously, so the test polls until both changes appear in
            // the list.
            TestEnv.WaitFor(() => File.Exists(list) && File.ReadAllText(list).Contains("old.txt") && File.ReadAllText(list).Contains("new.txt"));
            watcher.DeleteAllWatchers();

            List<string> changes = BackupUtil.ReadChangedFiles(list);
            // A created file is listed as "U|path" and a deleted one as "D|path".
            Assert.Contains("U|" + Path.Combine(src, "sub", "new.txt"), changes);
            Assert.Contains("D|" + Path.Combine(src, "old.txt"), changes);
            Assert.True(ClientBackupUtil.execIncBackup(conf, new Dictionary<string, List<string>>() { { src, changes } }));
            string add = Only(Path.Combine(bak, "add"));
            Assert.StartsWith("src-20", Path.GetFileName(add));
            // Only the new file is copied into the incremental folder; the deletion leaves nothing
            // to copy.
            Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(add, "*", SearchOption.AllDirectories).Select(Path.GetFileName));
            Assert.Contains(env.Logs, l => l.StartsWith("01") && l.Contains("增量备份"));

            // A record waits for the change list's lock, however long a backup holds it.
            Exception error = null;
            // The test holds the list's write lock itself, so the writer thread must block on it.
            ConstConfig.ChangedFileLock.EnterWriteLock();
            Thread writer = new Thread(() =>
            {
                try
                {
                    WatcherService.writeChangeLogs(new FileSystemWatcher(src), "修改文件", "late.txt");
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            writer.Start();
            // Join returning false after six seconds shows the writer is still waiting rather than
            // skipping or failing.
            Assert.False(writer.Join(6000));
            ConstConfig.ChangedFileLock.ExitWriteLock();
            writer.Join();
            Assert.Null(error);
            Assert.Contains("late.txt", File.ReadAllText(list));
        }

        [Fact]
        public void ChangeListKeepsTheLastOperationOfEachFile()
        {
            string list = env.Path2("list.dat");
            string file = Path.Combine(env.MakeDir("s", "f.txt"), "f.txt");
            File.WriteAllLines(list, new[] { "[创建文件] /s/a", "[修改文件] /s/a", "[删除文件] /s/a", "[修改文件] " + file, "[修改文件] /s/gone",
                "[文件重命名] /s/b --> /s/c", "[创建文件] /s/d", "[删除文件] /s/d" });
            // The last operation per path wins and paths keep the order of their first appearance:
            // /s/a ends deleted, and /s/d, created then deleted, also gives D. A rename gives D
            // for the old path and U for the new one, while /s/gone, modified but absent on disk,
            // gives no entry.
            Assert.Equal(new[] { "D|/s/a", "U|" + file, "D|/s/b", "U|/s/c", "D|/s/d" }, BackupUtil.ReadChangedFiles(list));
            // The list was taken for reading: it is not read again until a backup deletes it.
            Assert.Empty(BackupUtil.ReadChangedFiles(list));
        }

        [Fact]
        public void FailedCopyMakesTheBackupFail()
        {
            // The source directory does not exist, so the copy fails.
            Config conf = TestEnv.Plan(env.Path2("missing"), env.Path2("bak"));
            Assert.False(ClientUtil.execFullBackup(new List<Config>() { conf }));
            Assert.Contains(env.Logs, l => l.Contains("执行备份计划失败"));
        }

        [Fact]
        public void NightlyCleanDeletesOnlyThisItemsExpiredBackups()
        {
            string bak = env.Path2("bak");
            ConstConfig.allConfs.Add(TestEnv.Plan(env.Path2("src"), bak));
            // At 31 days old the backup is removed and at 29 it is kept, so the age limit falls
            // between the two.
            string old = DateTime.Now.AddDays(-31).ToString("yyyyMMddHHmmss");
            string recent = DateTime.Now.AddDays(-29).ToString("yyyyMMddHHmmss");
            // The "other-" folder belongs to no registered plan, so it survives even though it is
            // old.
            foreach (string dir in new[] { @"full/src-" + old, @"add/src-" + old, @"full/src-" + recent, @"full/other-" + old })
            {
                Directory.CreateDirectory(Path.Combine(bak, dir));
            }
            ClientBackupUtil.cleanBackupFile();
            Assert.Equal(new[] { "other-" + old, "src-" + recent }, Directory.GetDirectories(Path.Combine(bak, "full")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Empty(Directory.GetDirectories(Path.Combine(bak, "add")));
            Assert.Contains(env.Logs, l => l.Contains("成功清理备份数据") && l.Contains("src-" + old));
        }

        [Fact]
        public void RestoreCopiesTheBackupUnderItsItemName()
        {
            // The restore takes the item name "docs" from the folder name before the dash.
            string full = env.MakeDir(@"bak/full/docs-20261201010101", "a.txt", "sub/b.txt");
            string target = env.Path2("restore");
            BackupAndRestore form = new BackupAndRestore();
            // The dialog parses Windows paths; MONO_IOMAP maps them to this machine's.
            TestEnv.SetText(form, "tbHisBackup", full.Replace('/', '\\'));
            TestEnv.SetText(form, "tbTargetDir", target.Replace('/', '\\'));
            // Message boxes raised by the click handler are captured into env.Messages.
            env.WithDialogs(() => TestEnv.Call(form, "bRestore_Click"));
            Assert.Equal("sub/b.txt", File.ReadAllText(Path.Combine(target, "docs", "sub", "b.txt")));
            Assert.Contains(env.Messages, m => m.Contains("恢复操作执行成功"));
        }

        [Fact]
        public void PlanCrossesThePipeAsChangeInfoJson()
        {
            Config conf = TestEnv.Plan("/s", "/t");
            conf.FullBackupOpened = true;
            conf.FullBackupStyle = 3;
            conf.FullDayBackupTimeList = new List<string>() { "08:00", "20:30" };
            conf.FullBackupWeekList = new List<int>() { 1, 5 };
            conf.IncBackupOpened = true;
            conf.IncBackupStyle = 1;
            conf.IncHourBackupFrequency = 2;
            // Type 1 packs every plan member as a name/value pair and serializes it the way it
            // crosses the pipe.
            string json = JsonConvert.SerializeObject(ClientUtil.PopChangeInfo(1, null, conf));

            Config rebuilt = new Config(JsonConvert.DeserializeObject<ConfigChangeInfo>(json));
            // Comparing JSON covers every serialized member; the JsonIgnore enumerators are left
            // out.
            Assert.Equal(JsonConvert.SerializeObject(conf), JsonConvert.SerializeObject(rebuilt));
            ConfigChangeInfo status = JsonConvert.DeserializeObject<ConfigChangeInfo>(JsonConvert.SerializeObject(ClientUtil.PopChangeInfo(4, new List<int>() { 0 }, conf)));
            Assert.Equal("Enabled", status.getChangeContentList()[0][0]);
            // The value comes back as a plain object after JSON, hence Convert.ToBoolean.
            Assert.True(Convert.ToBoolean(status.getChangeContentList()[0][1]));
        }
    }
}
