using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using backup.client;
using backup.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// A fresh install folder for each test, the Windows stand-ins first on PATH, and helpers that
    /// drive the forms' own handlers and answer the dialogs they open.
    /// </summary>
    public class TestEnv : IDisposable
    {
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TestEnv).Assembly.Location), "../../../../stubs/bin"));
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "bt-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Logs = new List<string>();
        public readonly List<string> Messages = new List<string>();

        public TestEnv()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("NET_STUB_DB", Path.Combine(Dir, "net.json"));
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(Stubs))
            {
                Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            }
            ConstConfig.InitConfig(Dir);
            ConstConfig.appConfs[ConstConfig.CONST_USER + "admin"] = "1|" + CryptUtil.MD5Encrypt("admin");
            ConstConfig.appConfs[ConstConfig.CONST_KEEP_DAYS] = "30";
            ConstConfig.ServerPipeName = "srv-" + Guid.NewGuid().ToString("N");
            ConstConfig.ClientPipeName = "cli-" + Guid.NewGuid().ToString("N");
            ClientConfig.currentUser = "admin";
            ClientConfig.currentUserIsAdmin = true;
            ClientUtil.UpdateAction = (type, msg) => { lock (Logs) Logs.Add(type + (msg is OperationLog ? ((OperationLog)msg).OprDesc : msg)); };
        }

        public string Path2(params string[] parts)
        {
            return Path.Combine(new[] { Dir }.Concat(parts).ToArray());
        }

        public string MakeDir(string name, params string[] files)
        {
            string dir = Path2(name);
            Directory.CreateDirectory(dir);
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, file)));
                File.WriteAllText(Path.Combine(dir, file), file);
            }
            return dir;
        }

        public static Config Plan(string source, string target)
        {
            Config conf = new Config() { Name = "plan", Enabled = true, StartTime = DateTime.Now.AddDays(-1) };
            conf.backupDirs.Add(new DirectoriesPair(source, target));
            return conf;
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .Invoke(target, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args);
        }

        public static void SetText(object form, string field, string text)
        {
            ((Control)Field(form, field)).Text = text;
        }

        /// <summary>
        /// Runs action while a timer on this thread answers the dialogs it opens: a message box
        /// is recorded and answered with its Yes or OK button, any other form is handed to
        /// onForm.
        /// </summary>
        public void WithDialogs(Action action, Action<Form> onForm = null)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };
            HashSet<Form> handled = new HashSet<Form>();
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !handled.Contains(f)).ToList())
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        Messages.Add(form.Text + "|" + Field(form, "msgbox_text"));
                        form.DialogResult = Field(form, "msgbox_buttons").ToString().StartsWith("Yes") ? DialogResult.Yes : DialogResult.OK;
                    }
                    else if (onForm != null)
                    {
                        handled.Add(form);
                        onForm(form);
                        handled.Remove(form);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.True(condition(), "timed out waiting");
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
