using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using backup.client;
using backup.util;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// A fresh install folder, registry and net database for each test, and helpers that
    /// drive the forms' own handlers and answer the dialogs they open.
    /// </summary>
    public class TestEnv : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "bt-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Logs = new List<string>();
        public readonly List<string> Messages = new List<string>();

        static TestEnv()
        {
            // Mono opens its registry store once a process: one store for all tests.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "bt-registry-" + Guid.NewGuid().ToString("N")));
        }

        public TestEnv()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("NET_STUB_DB", Path.Combine(Dir, "net.json"));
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

        /// <summary>
        /// Backup times as the scheduler holds them: one that fell due a second ago, then none.
        /// </summary>
        public static IEnumerator<DateTime> DueOnce()
        {
            IEnumerator<DateTime> times = new List<DateTime>() { DateTime.Now.AddSeconds(-1), DateTime.MaxValue }.GetEnumerator();
            times.MoveNext();
            return times;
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
            Dictionary<Form, DateTime> handled = new Dictionary<Form, DateTime>();
            timer.Tick += (s, e) =>
            {
                // A form left open after its turn would hold the test for ever: it is closed.
                foreach (Form form in handled.Where(h => h.Value < DateTime.Now.AddSeconds(-10) && h.Key.Visible).Select(h => h.Key).ToList())
                {
                    form.Close();
                }
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !handled.ContainsKey(f)).ToList())
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        Messages.Add(form.Text + "|" + Field(form, "msgbox_text"));
                        form.DialogResult = Field(form, "msgbox_buttons").ToString().StartsWith("Yes") ? DialogResult.Yes : DialogResult.OK;
                        form.Close();
                    }
                    else if (onForm != null)
                    {
                        // Not inside this tick: a busy timer does not tick, and the form may open
                        // message boxes of its own.
                        handled[form] = DateTime.Now;
                        form.BeginInvoke(onForm, form);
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

        /// <summary>
        /// Stands where the service's pipe server stands and collects the changes the client sends.
        /// </summary>
        public static List<ConfigChangeInfo> ListenServerPipe(int count)
        {
            List<ConfigChangeInfo> received = new List<ConfigChangeInfo>();
            string name = ConstConfig.ServerPipeName;
            NamedPipeServerStream server = new NamedPipeServerStream(name, PipeDirection.InOut, 2);
            new Thread(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    server.WaitForConnection();
                    string json = new StreamReader(server).ReadToEnd();
                    // Under Mono a client that connects before the next instance listens waits on
                    // this one and is dropped with it: the next one listens first.
                    NamedPipeServerStream done = server;
                    server = new NamedPipeServerStream(name, PipeDirection.InOut, 2);
                    done.Dispose();
                    lock (received) received.Add(JsonConvert.DeserializeObject<ConfigChangeInfo>(json));
                }
                server.Dispose();
            }) { IsBackground = true }.Start();
            return received;
        }

        public static object Static(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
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
