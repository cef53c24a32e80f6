/*
 * Runs the service's BackupService inside the test process through the service extern alias, and
 * talks to it the way the client does: ClientUtil builds and sends change messages over the named
 * pipe, and the tests wait on the service's static ConstConfig (SConst) for the result. The
 * constructor gives both sides one pipe name before the service is built, then points the service
 * at the test folder. Send and Dispose take the replacement of SConst.PipeServer as the sign that
 * a message has been handled.
 */
extern alias service;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using backup.client;
using Xunit;
using SConst = service::backup.util.ConstConfig;
using SConfig = service::backup.util.Config;
using BackupService = service::backup.service.BackupService;

namespace tests
{
    public class ServiceTests : IDisposable
    {
        private readonly TestEnv env = new TestEnv();
        private readonly BackupService svc;

        public ServiceTests()
        {
            // Set before the service is constructed, so that it listens on the pipe name that
            // ClientUtil sends to.
            SConst.ServerPipeName = backup.util.ConstConfig.ServerPipeName;
            svc = new BackupService();
            // The service's plans, backups and operation logs then live in the test folder.
            SConst.InitConfig(env.Dir);
        }

        public void Dispose()
        {
            // The service's pipe thread waits on the shared PipeServer it finds when it starts: an
            // empty message makes it take and renew its own before the next test's service
            // replaces it.
            object pipe = SConst.PipeServer;
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", SConst.ServerPipeName))
            {
                // Connecting and closing at once delivers an empty message.
                client.Connect(5000);
            }
            TestEnv.WaitFor(() => SConst.PipeServer != pipe);
            env.Dispose();
        }

        private static void Send(int type, List<int> idxes, backup.util.Config conf, Func<bool> arrived)
        {
            // The service has handled a change once it listens on a new pipe instance; a change
            // sent before that would be lost.
            object pipe = SConst.PipeServer;
            // PopChangeInfo builds the message of the given type from the indexes and the plan,
            // and SendChangeInfoToServer writes it to the pipe.
            ClientUtil.SendChangeInfoToServer(ClientUtil.PopChangeInfo(type, idxes, conf));
            TestEnv.WaitFor(() => SConst.PipeServer != pipe && arrived());
        }

        [Fact]
        public void RegistrationCheckStopsTheService()
        {
            // OnStart is invoked with no arguments; in this environment it is expected to leave
            // the timer tm disabled.
            TestEnv.Call(svc, "OnStart", new object[] { new string[0] });
            Assert.False(((System.Timers.Timer)TestEnv.Field(svc, "tm")).Enabled);
        }

        [Fact]
        public void PlanChangesOfEachTypeArriveOverThePipe()
        {
            string a = env.MakeDir("a"), b = env.MakeDir("b");
            backup.util.Config plan = TestEnv.Plan(a, env.Path2("bak"));
            // A source that does not exist is not watched; the others still are.
            plan.backupDirs.Insert(0, new backup.util.DirectoriesPair(env.Path2("missing"), env.Path2("bak")));
            // A daily full backup at 03:00.
            plan.FullBackupOpened = true;
            plan.FullBackupStyle = 2;
            plan.FullBackupFrequencyPerDay = 1;
            plan.FullDayBackupTimeList = new List<string>() { "03:00" };
            Send(1, null, plan, () => SConst.allConfs.Count == 1);
            SConfig added = SConst.allConfs[0];
            // The missing source keeps index 0, so the existing one is at index 1.
            Assert.Equal(a, added.backupDirs[1].SourceDirectory);
            // Due today at 03:00 if that time is still ahead, otherwise tomorrow.
            Assert.Equal(DateTime.Today.AddDays(DateTime.Now.Hour < 3 ? 0 : 1).AddHours(3), added.NextFullBackupTime(DateTime.Now));
            // Watchers are keyed by source folder, and only sources that exist get one.
            Assert.Contains(a, ((Dictionary<string, FileSystemWatcher>)TestEnv.Field(svc, "watchers")).Keys);

            Send(1, null, TestEnv.Plan(b, env.Path2("bak")), () => SConst.allConfs.Count == 2);
            plan.Name = "renamed";
            // Type 2 with index 0 replaces the first plan with the renamed copy.
            Send(2, new List<int>() { 0 }, plan, () => SConst.allConfs[0].Name == "renamed");
            plan.Enabled = false;
            // Type 4 carries the Enabled switch for plan 0.
            Send(4, new List<int>() { 0 }, plan, () => !SConst.allConfs[0].Enabled);
            // Type 3 deletes plan 0 and needs no plan, leaving b's plan.
            Send(3, new List<int>() { 0 }, null, () => SConst.allConfs.Count == 1);
            Assert.Equal(b, SConst.allConfs[0].backupDirs[0].SourceDirectory);
            // The deleted plan's folder is no longer watched: a change there is not recorded.
            File.WriteAllText(Path.Combine(a, "x.txt"), "x");
            File.WriteAllText(Path.Combine(b, "y.txt"), "y");
            // Each watched folder records its changes in its own list file; waiting for y.txt in
            // b's list gives a's watcher time to record x.txt if it were still active.
            string listA = BackupService.getFileWithChangedFiles(a), listB = BackupService.getFileWithChangedFiles(b);
            TestEnv.WaitFor(() => File.Exists(listB) && File.ReadAllText(listB).Contains("y.txt"));
            Assert.False(File.Exists(listA) && File.ReadAllText(listA).Contains("x.txt"));
            // Type 5 with no plan clears every plan and every watcher.
            Send(5, null, null, () => SConst.allConfs.Count == 0);
            Assert.Empty((Dictionary<string, FileSystemWatcher>)TestEnv.Field(svc, "watchers"));
        }

        [Fact]
        public void TimerTasksRunsDueBackupsFromTheWatchersRecords()
        {
            string src = env.MakeDir("src", "a.txt");
            // Adding the plan over the pipe gives the service the plan and a watcher on src.
            Send(1, null, TestEnv.Plan(src, env.Path2("bak")), () => SConst.allConfs.Count == 1);
            SConfig conf = SConst.allConfs.Single();
            File.WriteAllText(Path.Combine(src, "b.txt"), "b");
            // A file moved in raises only a create event.
            File.WriteAllText(env.Path2("c.txt"), "c");
            File.Move(env.Path2("c.txt"), Path.Combine(src, "c.txt"));
            string list = BackupService.getFileWithChangedFiles(src);
            TestEnv.WaitFor(() => File.Exists(list) && File.ReadAllText(list).Contains("b.txt") && File.ReadAllText(list).Contains("c.txt"));

            // Both backups are made due, and TimerTasks, the service's timer handler, is called
            // directly with a null sender and arguments.
            conf.NextFullBackupTimeEnum = TestEnv.DueOnce();
            conf.NextIncBackupTimeEnum = TestEnv.DueOnce();
            TestEnv.Call(svc, "TimerTasks", null, null);
            // The backups run in the background, so the test waits for both folders and for the
            // record's .go file to disappear.
            TestEnv.WaitFor(() => Directory.Exists(env.Path2("bak", "full")) && Directory.Exists(env.Path2("bak", "add")) && !File.Exists(list + ".go"));
            Assert.Equal("b", File.ReadAllText(Path.Combine(Directory.GetDirectories(env.Path2("bak", "add")).Single(), "b.txt")));
            Assert.True(File.Exists(Path.Combine(Directory.GetDirectories(env.Path2("bak", "add")).Single(), "c.txt")));
            Assert.True(File.Exists(Path.Combine(Directory.GetDirectories(env.Path2("bak", "full")).Single(), "a.txt")));
            // The service logs the run as SYSTEM in the operation log under oprlogs.
            Assert.Contains("[SYSTEM] [增量备份] 成功执行备份计划", File.ReadAllText(Directory.GetFiles(env.Path2("oprlogs")).Single()));
        }
    }
}
