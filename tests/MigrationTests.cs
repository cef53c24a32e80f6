/*
 * Exercises the migration tools: saving the group policy registry key to a file and restoring it,
 * exporting users, groups and the share list and uploading them to a receiver, and restoring users
 * and shares on the target side. The receiver is a Python pyftpdlib FTP server started on a free
 * loopback port with the client's FTP credentials, and its folder stands for the target's sf
 * folder. Tests write under HKEY_LOCAL_MACHINE through Value and read the outcome from registry
 * values, uploaded files and net.json, which NetDb parses. Dispose kills the receiver and deletes
 * both registry trees so that no test sees another test's keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using backup.client;
using backup.util;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace tests
{
    public class MigrationTests : IDisposable
    {
        /// <summary>
        /// Both keys are written by the tests and removed in Dispose.
        /// </summary>
        private const string GroupPolicy = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy";
        private const string Shares = @"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares";
        private readonly TestEnv env = new TestEnv();
        /// <summary>
        /// Set by StartReceiver; null when a test starts no receiver.
        /// </summary>
        private Process receiver;

        public void Dispose()
        {
            if (receiver != null)
            {
                receiver.Kill();
            }
            // The false argument makes deletion a no-op when a test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(GroupPolicy, false);
            Registry.LocalMachine.DeleteSubKeyTree(Shares, false);
            env.Dispose();
        }

        /// <summary>
        /// The TransferServer of the target machine: serves the target's install folder's sf.
        /// </summary>
        private string StartReceiver(TransferConfigureForm form)
        {
            string sf = env.MakeDir(@"target/sf");
            // Binding port 0 makes the OS choose a free port; the listener stops at once so that
            // the FTP server can take that port.
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Serves sf on loopback with the client's FTP user and password; -w grants write
            // access so that uploads succeed.
            receiver = Process.Start(new ProcessStartInfo("/usr/bin/python3", String.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -d \"{1}\" -u \"{2}\" -P \"{3}\" -w",
                port, sf, ClientConfig.FTP_USERNAME, ClientConfig.FTP_PASSWORD)) { UseShellExecute = false, RedirectStandardError = true });
            // Polls until a TCP connection succeeds, so that no upload is tried before the server
            // listens.
            TestEnv.WaitFor(() =>
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            TestEnv.SetText(form, "tbTargetAddress", "127.0.0.1");
            TestEnv.SetText(form, "tbTargetPort", port.ToString());
            return sf;
        }

        /// <summary>
        /// Mono reads a key's file again only once no handle to it is open: each use closes it.
        /// </summary>
        private static object Value(string key, string name, object set = null)
        {
            // CreateSubKey opens the key or creates it; with set left null, the call only reads.
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(key))
            {
                if (set != null)
                {
                    rk.SetValue(name, set);
                }
                return rk.GetValue(name);
            }
        }

        private JObject NetDb()
        {
            // net.json in the test folder holds users, groups and service states, which the
            // restore tests inspect.
            return JObject.Parse(File.ReadAllText(env.Path2("net.json")));
        }

        [Fact]
        public void GroupPolicyIsBackedUpAndRestored()
        {
            // The value is saved as before, changed to after and then restored.
            Value(GroupPolicy, "Policy", "before");
            GPBackupAndRestore form = new GPBackupAndRestore();
            string file = env.Path2("gp.dat");
            TestEnv.SetText(form, "tbGroupPolicyBackup", file);
            env.WithDialogs(() => TestEnv.Call(form, "bGroupPolicyBackup_Click"));
            // The backup is a registry export whose header names the group policy key.
            Assert.Contains(@"[HKEY_LOCAL_MACHINE\" + GroupPolicy + "]", File.ReadAllText(file));

            Value(GroupPolicy, "Policy", "after");
            TestEnv.SetText(form, "tbGroupPolicyRestore", file);
            env.WithDialogs(() => TestEnv.Call(form, "bGroupPolicyRestore_Click"));
            Assert.Equal("before", Value(GroupPolicy, "Policy"));
            // Exactly two messages so far, each a caption and text joined by '|'.
            Assert.Equal(new[] { "备份组策略信息结果提示|备份组策略信息成功", "还原组策略信息结果提示|还原组策略信息成功" }, env.Messages);

            // A file of another key is refused, and so is one that cannot be read.
            File.WriteAllText(file, "[HKEY_LOCAL_MACHINE\\SOFTWARE\\Other]\n");
            env.WithDialogs(() => TestEnv.Call(form, "bGroupPolicyRestore_Click"));
            // The refused file leaves the value as it was.
            Assert.Contains("不是有效的组策略备份文件", env.Messages.Last());
            Assert.Equal("before", Value(GroupPolicy, "Policy"));
            TestEnv.SetText(form, "tbGroupPolicyRestore", env.Path2("missing.dat"));
            env.WithDialogs(() => TestEnv.Call(form, "bGroupPolicyRestore_Click"));
            Assert.Equal("还原组策略信息结果提示|还原组策略信息失败", env.Messages.Last());
        }

        [Fact]
        public void UsersAndGroupsAreExportedToTheReceiver()
        {
            TransferConfigureForm form = new TransferConfigureForm();
            TestEnv.SetText(form, "tbTargetAddress", "127.0.0.1");
            // Port 1 is used before any receiver is started, so the upload is expected to fail
            // with the export failure message.
            TestEnv.SetText(form, "tbTargetPort", "1");
            env.WithDialogs(() => TestEnv.Call(form, "bExportUsersAndUpload_Click"));
            Assert.Equal("导出结果提示|导出用户与组信息失败！", env.Messages.Last());

            string sf = StartReceiver(form);
            env.WithDialogs(() => TestEnv.Call(form, "bExportUsersAndUpload_Click"));
            // users.dat holds a JSON array of user names on its first line and, on its last, a
            // JSON object mapping each group to its members.
            string[] lines = File.ReadAllLines(Path.Combine(sf, "users.dat"));
            Assert.Equal(new[] { "Administrator", "Guest" }, JArray.Parse(lines[0]).Select(u => (string)u));
            Assert.Equal(new[] { "Administrator" }, JObject.Parse(lines.Last())["Administrators"].Select(u => (string)u));
            Assert.Contains(env.Messages, m => m.Contains("成功"));
        }

        [Fact]
        public void UsersAndGroupsAreRestoredWithANewPassword()
        {
            // Lays out an upload in the same two-line format, with alice as an extra user in two
            // groups.
            Directory.CreateDirectory(env.Path2("sf"));
            File.WriteAllText(env.Path2("sf", "users.dat"), "[\"Administrator\",\"alice\"]" + Environment.NewLine
                + "{\"Administrators\":[\"Administrator\",\"alice\"],\"Staff\":[\"alice\"]}");
            TransferConfigureForm form = new TransferConfigureForm();
            // Raises the button's Click through OnClick, so that whatever handler is attached
            // runs, then answers the password dialog.
            env.WithDialogs(() => TestEnv.Call(TestEnv.Field(form, "bRestoreUsers"), "OnClick", EventArgs.Empty), dialog =>
            {
                TestEnv.SetText(dialog, "tbPassword", "pw1");
                TestEnv.SetText(dialog, "tbConfirmPassword", "pw1");
                TestEnv.Call(dialog, "bOK_Click");
            });
            JObject db = NetDb();
            // Restored users get the password typed into the dialog.
            Assert.Equal("pw1", (string)db["users"]["alice"]);
            Assert.Equal(new[] { "Administrator", "alice" }, db["groups"]["Administrators"].Select(u => (string)u));
            Assert.Equal(new[] { "alice" }, db["groups"]["Staff"].Select(u => (string)u));
            Assert.Contains(env.Messages, m => m.Contains("用户与组信息导入完成"));
        }

        [Fact]
        public void ShareListIsExportedWithItsNewPathAndRestoredOnTheTarget()
        {
            string docs = env.MakeDir("docs", "a.txt");
            // Share settings are a multi-string value of key=value entries, with Path naming the
            // shared folder.
            string[] share = { "CSCFlags=0", "MaxUses=4294967295", "Path=" + docs, "Permissions=0", "Type=0" };
            Value(Shares, "docs", share);
            TransferConfigureForm form = new TransferConfigureForm();
            // The form is created after the share is written, so its share list holds docs at
            // index 0.
            string sf = StartReceiver(form);
            BindingSource shares = (BindingSource)TestEnv.Field(form, "shareFolderInfoBindingSource");
            ShareFolderInfo info = (ShareFolderInfo)shares[0];
            // The path the share should have on the target, which the export writes in place of
            // the current one.
            info.SFTargetPath = env.Path2("target", "docs");

            // The export file cannot be written: the live share keeps its path.
            Directory.CreateDirectory(env.Path2("sf", "exported.reg"));
            // A folder with the export file's name prevents writing the file, so the export fails.
            env.WithDialogs(() => TestEnv.Call(form, "bExportShareFolders_Click"));
            Assert.Equal(share, Value(Shares, "docs"));
            Assert.Equal("导出结果提示|导出共享目录信息失败！", env.Messages.Last());
            Directory.Delete(env.Path2("sf", "exported.reg"));

            env.WithDialogs(() => TestEnv.Call(form, "bExportShareFolders_Click"));
            Assert.Contains("Path=" + info.SFTargetPath, File.ReadAllText(Path.Combine(sf, "exported.reg")));
            // A successful export also leaves the live share's registry value untouched.
            Assert.Equal(share, Value(Shares, "docs"));

            form.Show();
            ((DataGridView)TestEnv.Field(form, "dgvLoginUser")).Rows[0].Selected = true;
            // Logging in to the remote side records the share's network path and the user name on
            // the share entry.
            env.WithDialogs(() => TestEnv.Call(form, "bLoginRemote_Click"), dialog =>
            {
                TestEnv.SetText(dialog, "tbUserName", "Administrator");
                TestEnv.SetText(dialog, "tbPassword", "admin");
                TestEnv.Call(dialog, "bOK_Click");
            });
            Assert.Equal(@"\\127.0.0.1\docs", info.RemoteUri);
            Assert.Equal("Administrator", info.LoginUserName);
            form.Close();

            // On the target machine: its install folder holds the uploaded list.
            ConstConfig.InitConfig(env.Path2("target"));
            // A fresh form on the target reads exported.reg from target/sf, writes the share with
            // its new path, creates that folder and marks the LanmanServer service as on.
            env.WithDialogs(() => TestEnv.Call(TestEnv.Field(new TransferConfigureForm(), "bRestoreShareFolders"), "OnClick", EventArgs.Empty));
            Assert.Contains("Path=" + info.SFTargetPath, (string[])Value(Shares, "docs"));
            Assert.True(Directory.Exists(info.SFTargetPath));
            Assert.True((bool)NetDb()["services"]["LanmanServer"]);
            Assert.Contains(env.Messages, m => m.Contains("导入共享目录信息成功"));
        }
    }
}
