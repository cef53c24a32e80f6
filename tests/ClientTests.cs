/*
 * Drives the client's WinForms windows by calling their private click handlers and filling their
 * controls through TestEnv reflection helpers, then checks the effects on the shared static state:
 * the plan list and its file in ConstConfig, the user entries in appConfs, the scheduler's job
 * list, the folder watchers and the change messages sent to the service's pipe. Each test gets its
 * own TestEnv, so paths and settings start fresh. The tests expect a change message's Type to be 1
 * for an added plan, 2 for a modified one, 3 for a deletion, 4 for an enable switch, and 5
 * followed by 1 for an import.
 */
extern alias service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using backup.client;
using backup.client.backupexec;
using backup.client.scheduler;
using backup.util;
using Xunit;

namespace tests
{
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets a fresh environment
        /// and Dispose tears down only that test's environment.
        /// </summary>
        private readonly TestEnv env = new TestEnv();

        public void Dispose()
        {
            env.Dispose();
        }

        /// <summary>
        /// Clears the grid first so that exactly one row is selected, because the handlers under
        /// test act on the selected rows; a stale selection would make them act on two entries.
        /// </summary>
        private static void Select(Form form, string grid, int row)
        {
            DataGridView dgv = (DataGridView)TestEnv.Field(form, grid);
            dgv.ClearSelection();
            dgv.Rows[row].Selected = true;
        }

        /// <summary>
        /// Reads SchedulerMgr's private static jobs list, which holds the Config objects currently
        /// scheduled, so the tests can check that a change adds or drops that exact instance.
        /// </summary>
        private static List<Config> Jobs()
        {
            return (List<Config>)TestEnv.Static(typeof(SchedulerMgr), "jobs");
        }

        [Fact]
        public void LoginChecksThePasswordAndSetsTheUser()
        {
            // A user entry is an admin flag and the MD5 of the password joined by '|'; flag 0
            // makes u1 a normal user, as the last assertion expects.
            ConstConfig.appConfs[ConstConfig.CONST_USER + "u1"] = "0|" + CryptUtil.MD5Encrypt("secret");
            // Cleared so that the null check after the failed attempt proves the wrong password
            // set no user.
            ClientConfig.currentUser = null;
            LoginForm form = new LoginForm();
            TestEnv.SetText(form, "tbUserName", "u1");
            TestEnv.SetText(form, "tbPassword", "wrong");
            // The wrong password shows a message box, so the click runs inside WithDialogs, which
            // records it in Messages; the correct login below shows none and is called directly.
            env.WithDialogs(() => TestEnv.Call(form, "bLogin_Click"));
            Assert.Contains(env.Messages, m => m.Contains("用户名或密码错误"));
            Assert.Null(ClientConfig.currentUser);

            TestEnv.SetText(form, "tbPassword", "secret");
            TestEnv.Call(form, "bLogin_Click");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("u1", ClientConfig.currentUser);
            Assert.False(ClientConfig.currentUserIsAdmin);
        }

        [Fact]
        public void AddAndEditPlanThroughTheEditor()
        {
            // Started before MainForm so that the watchers and scheduled jobs checked below exist.
            ClientUtil.InitClientService();
            MainForm main = new MainForm();
            // Listens before any click so that no message is lost; the argument matches the number
            // of messages this test waits for.
            List<ConfigChangeInfo> sent = TestEnv.ListenServerPipe(2);
            string src = env.MakeDir("src", "a.txt");
            // Opens the editor through the given main-window handler, fills it and presses OK; the
            // plan name ends with the handler's name so that the add and modify results can be
            // told apart.
            Action<string> fill = name => env.WithDialogs(() => TestEnv.Call(main, name), form =>
            {
                TestEnv.SetText(form, "tbName", "docs-" + name);
                DataGridView dirs = (DataGridView)TestEnv.Field(form, "dgvDirs");
                // A new grid holds only the placeholder row, so the directory pair is added only
                // when adding; when modifying, the plan's existing pair is kept.
                if (dirs.Rows.Count <= 1)
                {
                    dirs.Rows.Add(src, env.Path2("bak"));
                }
                // A comma-separated list of times, stored as FullDayBackupTimeList in the same
                // order.
                TestEnv.SetText(form, "tbFullTimes", "08:00,20:00");
                TestEnv.Call(form, "bOK_Click");
            });

            fill("bAdd_Click");
            Config added = ConstConfig.allConfs.Single();
            Assert.Contains("docs-bAdd_Click", File.ReadAllText(ConstConfig.confFile));
            Assert.Equal(new List<string>() { "08:00", "20:00" }, added.FullDayBackupTimeList);
            Assert.Contains(added, Jobs());
            Assert.True(ClientUtil.getWatchers().ContainsKey(src));
            // The message is sent asynchronously, so the test polls instead of asserting at once.
            TestEnv.WaitFor(() => sent.Count == 1);
            Assert.Equal(1, sent[0].Type);
            // The message carries the whole plan, from which a Config can be rebuilt.
            Assert.Equal("docs-bAdd_Click", new Config(sent[0]).Name);

            // Modify acts on the selected row, here the only plan.
            Select(main, "dgvPlans", 0);
            fill("bModify_Click");
            Assert.Equal("docs-bModify_Click", ConstConfig.allConfs.Single().Name);
            // Modifying replaces the Config object: the old instance leaves the job list, and the
            // new one in allConfs takes its place.
            Assert.DoesNotContain(added, Jobs());
            Assert.Contains(ConstConfig.allConfs[0], Jobs());
            TestEnv.WaitFor(() => sent.Count == 2);
            Assert.Equal(2, sent[1].Type);
            // Index is the position of the modified plan in the list.
            Assert.Equal(0, sent[1].Index);
        }

        [Fact]
        public void DisableRunAndDeletePlansFromTheMainWindow()
        {
            string src = env.MakeDir("src", "a.txt");
            // The first plan's source does not exist: it is not watched, the later one is.
            BackupUtil.saveBackupConfig(new List<Config>() { TestEnv.Plan(env.Path2("other"), env.Path2("bak")), TestEnv.Plan(src, env.Path2("bak")) });
            ConstConfig.InitConfig(env.Dir);
            ClientUtil.InitClientService();
            Assert.True(ClientUtil.getWatchers().ContainsKey(src));
            MainForm main = new MainForm();
            List<ConfigChangeInfo> sent = TestEnv.ListenServerPipe(3);

            // Row 1 is the plan whose source exists and is watched.
            Select(main, "dgvPlans", 1);
            TestEnv.Call(main, "bDisable_Click");
            Assert.False(ConstConfig.allConfs[1].Enabled);
            Assert.Contains("\"Enabled\": false", File.ReadAllText(ConstConfig.confFile));
            Assert.DoesNotContain(ConstConfig.allConfs[1], Jobs());
            TestEnv.WaitFor(() => sent.Count == 1);
            // Type 4 lists the switched plans in Indexes, and the first content entry's second
            // element carries the new Enabled value.
            Assert.Equal(4, sent[0].Type);
            Assert.Equal(new List<int>() { 1 }, sent[0].Indexes);
            Assert.False(Convert.ToBoolean(sent[0].getChangeContentList()[0][1]));

            Select(main, "dgvPlans", 1);
            // The plan selected here is the one just disabled, and Backup now still runs it: its
            // full copy appears under bak/full in a folder whose name starts with the source's
            // name.
            TestEnv.Call(main, "bBackupNow_Click");
            // MakeDir's file holds its own name as content, so the copied a.txt must read "a.txt".
            Assert.Equal("a.txt", File.ReadAllText(Path.Combine(Directory.GetDirectories(env.Path2("bak", "full"), "src-*").Single(), "a.txt")));
            Assert.Equal("被选中的备份计划已全部执行结束", ((Label)TestEnv.Field(main, "lStatus")).Text);

            Select(main, "dgvPlans", 1);
            // Deleting plan 1 leaves only the plan whose source never existed, and drops src from
            // the file and from the watchers.
            TestEnv.Call(main, "bDelete_Click");
            Assert.Equal(env.Path2("other"), ConstConfig.allConfs.Single().backupDirs[0].SourceDirectory);
            Assert.DoesNotContain(src, File.ReadAllText(ConstConfig.confFile));
            Assert.False(ClientUtil.getWatchers().ContainsKey(src));
            TestEnv.WaitFor(() => sent.Count == 2);
            Assert.Equal(3, sent[1].Type);

            Select(main, "dgvPlans", 0);
            // Deleting the last plan empties the list and still sends a message.
            TestEnv.Call(main, "bDelete_Click");
            Assert.Empty(ConstConfig.allConfs);
            TestEnv.WaitFor(() => sent.Count == 3);
        }

        [Fact]
        public void ExportAndImportPlans()
        {
            // The saved plan is the one in use when the window opens; the import file holds
            // another plan serialized as a JSON list of Config.
            BackupUtil.saveBackupConfig(new List<Config>() { TestEnv.Plan(env.MakeDir("old"), env.Path2("bak")) });
            string import = env.Path2("import.txt");
            File.WriteAllText(import, Newtonsoft.Json.JsonConvert.SerializeObject(new List<Config>() { TestEnv.Plan(env.MakeDir("new"), env.Path2("bak")) }));
            ConstConfig.InitConfig(env.Dir);
            ClientUtil.InitClientService();
            MainForm main = new MainForm();
            List<ConfigChangeInfo> sent = TestEnv.ListenServerPipe(2);
            // Snapshot of the plan file before the dialog opens: a failed import must leave the
            // file unchanged, and the export must copy it exactly.
            string exported = File.ReadAllText(ConstConfig.confFile);
            string afterFailedImport = null;

            env.WithDialogs(() => TestEnv.Call(main, "bConfigInpAndExp_Click"), form =>
            {
                // A path that does not exist makes the import fail with a message and no change.
                TestEnv.SetText(form, "tbImportFile", env.Path2("missing.txt"));
                TestEnv.Call(form, "bImport_Click");
                afterFailedImport = File.ReadAllText(ConstConfig.confFile);
                TestEnv.SetText(form, "tbExportFile", env.Path2("export.txt"));
                TestEnv.Call(form, "bExport_Click");
                TestEnv.SetText(form, "tbImportFile", import);
                TestEnv.Call(form, "bImport_Click");
            });
            Assert.Equal(exported, afterFailedImport);
            Assert.Contains(env.Messages, m => m.Contains("导入备份配置信息失败"));
            Assert.Equal(exported, File.ReadAllText(env.Path2("export.txt")));
            Assert.Equal(env.Path2("new"), ConstConfig.allConfs.Single().backupDirs[0].SourceDirectory);
            Assert.True(ClientUtil.getWatchers().ContainsKey(env.Path2("new")));
            Assert.False(ClientUtil.getWatchers().ContainsKey(env.Path2("old")));
            TestEnv.WaitFor(() => sent.Count == 2, 20);
            // An import sends type 5 first and then type 1, in that order.
            Assert.Equal(new[] { 5, 1 }, sent.Select(c => c.Type));
        }

        [Fact]
        public void SchedulerRunsDueFullAndIncrementalBackups()
        {
            string src = env.MakeDir("src", "a.txt");
            Config conf = TestEnv.Plan(src, env.Path2("bak"));
            // Added straight to allConfs before InitClientService so that the service setup gives
            // its source a watcher.
            ConstConfig.allConfs.Add(conf);
            ClientUtil.InitClientService();
            File.WriteAllText(Path.Combine(src, "b.txt"), "b");
            // The watcher records changed files in this list file; waiting until b.txt shows up
            // gives the incremental backup something to copy.
            string list = WatcherService.getFileWithChangedFiles(src);
            TestEnv.WaitFor(() => File.Exists(list) && File.ReadAllText(list).Contains("b.txt"));

            // DueOnce supplies a due time for each backup, and RunDueJobs, the scheduler's timer
            // handler, is called directly with no sender or arguments.
            conf.NextFullBackupTimeEnum = TestEnv.DueOnce();
            conf.NextIncBackupTimeEnum = TestEnv.DueOnce();
            SchedulerMgr.RunDueJobs(null, null);
            // The backups run in the background, so the test waits until both backup folders exist
            // and the record's .go file is gone before it checks the copy.
            TestEnv.WaitFor(() => Directory.Exists(env.Path2("bak", "add")) && Directory.Exists(env.Path2("bak", "full")) && !File.Exists(list + ".go"));
            Assert.True(File.Exists(Path.Combine(Directory.GetDirectories(env.Path2("bak", "add")).Single(), "b.txt")));
            // With its single due time used up, the full schedule yields DateTime.MaxValue,
            // meaning no further run.
            Assert.Equal(DateTime.MaxValue, conf.NextFullBackupTime(DateTime.Now));
        }

        [Fact]
        public void OperationLogShowsOwnEntriesAndTheServicesPushes()
        {
            MainForm main = new MainForm();
            // Reading Handle creates the window handle, which a form needs before calls from other
            // threads can be marshalled to it.
            IntPtr handle = main.Handle;
            ListBox logs = (ListBox)TestEnv.Field(main, "lbLogs");
            ClientUtil.writeOprLogs("admin", "测试", "own entry");
            // New entries are inserted at the top of the list box, so the latest one is at index
            // 0.
            Assert.Contains("own entry", logs.Items[0].ToString());
            Assert.Contains("own entry", File.ReadAllText(Directory.GetFiles(env.Path2("oprlogs")).Single()));

            // The service assembly, reached through its alias, has its own static ConstConfig;
            // pointing it at the same folder, the client's pipe name and this process's name lets
            // its log call reach this window.
            service::backup.util.ConstConfig.InitConfig(env.Dir);
            service::backup.util.ConstConfig.ClientPipeName = ConstConfig.ClientPipeName;
            service::backup.util.ConstConfig.ClientProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            service::backup.service.ServerUtil.writeOprLogs("SYSTEM", "全量备份", "pushed entry");
            TestEnv.WaitFor(() => logs.Items.Count == 2);
            // The pushed entry is shown as user, operation and text separated by two spaces, above
            // the earlier entry.
            Assert.Contains("SYSTEM  全量备份  pushed entry", logs.Items[0].ToString());
        }

        [Fact]
        public void UserManagementAddsEditsAndDeletesUsers()
        {
            UserManagement form = new UserManagement();
            form.Show();
            env.WithDialogs(() => TestEnv.Call(form, "bAddUser_Click"), dialog =>
            {
                TestEnv.SetText(dialog, "tbUserName", "u2");
                TestEnv.SetText(dialog, "tbPassword", "pw");
                TestEnv.SetText(dialog, "tbConfirmPassword", "pw");
                // Setting DialogResult closes the modal dialog and returns OK to the caller.
                dialog.DialogResult = DialogResult.OK;
            });
            // A new user gets admin flag 0 and is saved to the global settings file at once.
            Assert.Equal("0|" + CryptUtil.MD5Encrypt("pw"), ConstConfig.appConfs["user.u2"]);
            Assert.Contains("user.u2", File.ReadAllText(ConstConfig.globalConfFile));

            Select(form, "dgvUsersList", 1);
            env.WithDialogs(() => TestEnv.Call(form, "bModify_Click"), dialog =>
            {
                // The edit dialog shows 20 asterisks instead of the password; leaving them
                // unchanged keeps the stored hash, so only the flag turns to 1.
                Assert.Equal(new string('*', 20), ((TextBox)TestEnv.Field(dialog, "tbPassword")).Text);
                ((CheckBox)TestEnv.Field(dialog, "cbAdminUser")).Checked = true;
                dialog.DialogResult = DialogResult.OK;
            });
            Assert.Equal("1|" + CryptUtil.MD5Encrypt("pw"), ConstConfig.appConfs["user.u2"]);

            Select(form, "dgvUsersList", 1);
            // Deleting removes the entry from memory and from the file.
            TestEnv.Call(form, "bDelUser_Click");
            Assert.False(ConstConfig.appConfs.ContainsKey("user.u2"));
            Assert.DoesNotContain("user.u2", File.ReadAllText(ConstConfig.globalConfFile));
            form.Close();
        }

        [Fact]
        public void UncPathAsksForCredentialsUntilNetUseAccepts()
        {
            // A save path on a network share with no source; remoteFolderConfirm asks for
            // credentials in a dialog.
            DirectoriesPair pair = new DirectoriesPair(null, @"\\127.0.0.1\share");
            bool ok = false;
            env.WithDialogs(() => ok = ClientUtil.remoteFolderConfirm(pair, DirectoriesPair.DirType.SAVE, null), dialog =>
            {
                TestEnv.SetText(dialog, "tbUserName", "Administrator");
                TestEnv.SetText(dialog, "tbPassword", "wrong");
                // The first OK fails and shows a message, but the dialog stays open, so the second
                // OK with the right password ends it with success.
                TestEnv.Call(dialog, "bOK_Click");
                TestEnv.SetText(dialog, "tbPassword", "admin");
                TestEnv.Call(dialog, "bOK_Click");
            });
            Assert.True(ok);
            Assert.Contains(env.Messages, m => m.Contains("连接网络路径失败"));
            // Once connected, the share is confirmed; a server path without a share name is
            // refused, which may show a message and so runs inside WithDialogs.
            Assert.True(ClientUtil.confirmRemoteUser(@"\\127.0.0.1\share"));
            env.WithDialogs(() => Assert.False(ClientUtil.confirmRemoteUser(@"\\127.0.0.1\")));
        }

        [Fact]
        public void FirewallPortRulesAreListedAddedAndRemoved()
        {
            // Wrapped in WithDialogs because the status check may show a message.
            env.WithDialogs(() => Assert.True(ClientUtil.CheckFirewallStatus()));
            FirewallConfigureForm form = new FirewallConfigureForm();
            form.Show();
            ComboBox protocol = (ComboBox)TestEnv.Field(form, "cbPolicyProtocol");
            // Three port entries: a single port; a range written high to low, which still yields
            // ports 5000 and 5001; and an open-ended range, which yields no rule.
            TestEnv.SetText(form, "tbPolicyPort", "80,5001-5000,5010-");
            protocol.SelectedIndex = 0;
            TestEnv.Call(form, "bAdd_Click");
            TestEnv.SetText(form, "tbPolicyPort", "80");
            // Port 80 again with the second protocol: the rules are keyed by port, so this entry
            // replaces the TCP one.
            protocol.SelectedIndex = 1;
            TestEnv.Call(form, "bAdd_Click");
            env.WithDialogs(() => TestEnv.Call(form, "bSavePolicy_Click"));
            Dictionary<string, FirewallPolicyInfo> rules = FirewallUtil.ListNetFwPorts(ClientConfig.FIREWALL_POLICY_NAME);
            Assert.Equal(new[] { "5000:TCP", "5001:TCP", "80:所有" }, rules.Select(r => r.Key + ":" + r.Value.Protocol).OrderBy(r => r));

            ListBox list = (ListBox)TestEnv.Field(form, "lbPolicies");
            // List entries read as port, protocol and action joined by '-'; removing the 5000
            // entry and saving drops only that rule.
            list.SelectedIndex = ((List<string>)list.DataSource).IndexOf("5000-TCP-打开");
            TestEnv.Call(form, "bDel_Click");
            env.WithDialogs(() => TestEnv.Call(form, "bSavePolicy_Click"));
            Assert.Equal(new[] { "5001", "80" }, FirewallUtil.ListNetFwPorts(ClientConfig.FIREWALL_POLICY_NAME).Keys.OrderBy(k => k));
            form.Close();
        }
    }
}
