/*
 * Static helpers behind the backup client's forms. They check network paths and the firewall state
 * through dialogs. They save the shared list ConstConfig.allConfs through BackupUtil, and they
 * keep scheduler jobs and file watchers in step with each add, edit, enable, disable or delete.
 * Each of these operations records an operation log through writeOprLogs, which also passes an
 * OperationLog to the UI through UpdateAction, so a handler must be assigned before any of them
 * runs. InitClientService creates the watcher service that the save, delete and getWatchers paths
 * use, so it has to run before them. Configuration changes can be turned into a ConfigChangeInfo
 * and sent as JSON to a server over a named pipe on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using backup.util;
using NLog;
using backup.client.backupexec;
using Newtonsoft.Json;
using System.IO.Pipes;
using System.Diagnostics;
using System.Reflection;
using System.Linq;

namespace backup.client
{
    /// <summary>
    /// 客户端工具类
    /// </summary>
    public class ClientUtil
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private static NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", ConstConfig.ServerPipeName, PipeDirection.InOut, PipeOptions.Asynchronous, System.Security.Principal.TokenImpersonationLevel.None);


        /// <summary>
        /// UI callback. In this class type "01" carries an OperationLog and type "02" carries a
        /// progress message string.
        /// </summary>
        public delegate void UpdateClientInterface(string type, object msg);

        public static UpdateClientInterface UpdateAction { get; set; }

        /// <summary>
        /// Set only by InitClientService. saveBackupConfig, removeBackupConfig and getWatchers call
        /// into it, so they depend on that call having run first.
        /// </summary>
        private static WatcherService watcherService;

        /// <summary>
        /// 初始化客户端的服务（任务调度器及监控器）
        /// </summary>
        public static void InitClientService()
        {
            watcherService = new WatcherService();
            // The scheduler is initialized before jobs are added for every stored configuration.
            scheduler.SchedulerMgr.InitScheduler();
            scheduler.SchedulerMgr.AddAllBackupJob();
        }

        /// <summary>
        /// 将时间间隔的单位转换成对应的类型值。
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static UInt16 getUnitType(string unitName)
        {
            // Maps the UI unit label to a code: hour gives 1, day gives 2, week gives 3 and month
            // gives 4. Any other text, null included, falls to the default and gives 0.
            switch (unitName)
            {
                case "小时":
                    return 1;
                case "天":
                    return 2;
                case "周":
                    return 3;
                case "月":
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 路径检查，当路径是网络路径时，校验用户名密码是否正确
        /// </summary>
        /// <param name="dirPair">目录对象</param>
        /// <param name="pathType">1-源目录，2-目标目录</param>
        /// <param name="parentForm">父窗口</param>
        /// <returns>true-检查通过，false-检查认为有错</returns>
        public static bool remoteFolderConfirm(DirectoriesPair dirPair, int pathType, Form parentForm)
        {
            return remoteFolderConfirm(dirPair, pathType, null, parentForm);
        }

        /// <summary>
        /// 路径检查，当路径是网络路径时，校验用户名密码是否正确
        /// </summary>
        /// <param name="dirPair">目录对象</param>
        /// <param name="pathType">1-源目录，2-目标目录</param>
        /// <param name="title">窗口扩展标题</param>
        /// <param name="parentForm">父窗口</param>
        /// <returns>true-检查通过，false-检查认为有错</returns>
        public static bool remoteFolderConfirm(DirectoriesPair dirPair, int pathType, string title, Form parentForm)
        {
            // Starts as true, so a local path passes without any prompt. Only a UNC path can turn
            // the result false.
            bool ret = true;
            string path = null;
            if (pathType == 1)
            {
                path = dirPair.SourceDirectory;
            }
            else if (pathType == 2)
            {
                path = dirPair.TargetDirectory;
            }

            // A path starting with two backslashes, such as \\server\share, opens RemoteUserForm
            // for credentials. Closing it with anything other than OK fails the check.
            if (path.StartsWith("\\\\"))
            {//此处主要针对网络路径
                RemoteUserForm remoteUserForm = new RemoteUserForm(dirPair, pathType);
                if (!string.IsNullOrWhiteSpace(title))
                {
                    // The optional title is appended to the form caption after " - ".
                    remoteUserForm.Text += " - " + title;
                }
                if (DialogResult.OK != remoteUserForm.ShowDialog(parentForm))
                {
                    ret = false;
                }
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here explicitly.
                remoteUserForm.Dispose();//释放资源
            }
            return ret;
        }

        /// <summary>
        /// 确认输入的服务器路径是否合理
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool confirmRemoteUser(string path)
        {
            // Only UNC paths are checked. Null and local paths return true.
            if (path != null && path.StartsWith("\\\\"))
            {
                // The search starts at index 2 to skip the leading pair of backslashes. For
                // \\server there is no separator, and for \\server\ the separator is the last
                // character, so both are rejected. \\server\share passes.
                int separatorIndex = path.IndexOf("\\", 2);
                if (separatorIndex < 0)
                {
                    // A forward slash is accepted as the separator only when no backslash follows
                    // the host part, so \\server/share also passes.
                    separatorIndex = path.IndexOf("/", 2);
                }
                if (separatorIndex < 0 || separatorIndex == path.Length - 1)
                {
                    MessageBox.Show("网络路径必须指定具体目录名或文件名", "备份配置校验提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查防火墙
        /// </summary>
        /// <returns></returns>
        public static bool CheckFirewallStatus()
        {
            bool ret = true;
            if (!FirewallUtil.IsFirewallOpenned())
            {
                if (DialogResult.Yes == MessageBox.Show("端口管理需要Windows防火墙的支持，但Windows防火墙并未启动，是否现在启动Windows防火墙？",
                    "Windows防火墙状态检查", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk))
                {
                    FirewallUtil.StartFirewall();
                    // Waits five seconds so the firewall service has time to start before its
                    // state is read again.
                    Thread.Sleep(5000);
                }
            }

            // Checked again whatever the answer was, so choosing No or Cancel leads to the warning
            // and a false result.
            if (!FirewallUtil.IsFirewallOpenned())
            {
                MessageBox.Show("Windows防火墙服务还没有启动，请检查防火墙服务状态", "Windows防火墙状态检查",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 保存备份配置
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="type">1-新增，2修改</param>
        /// <param name="idx">如果操作类型为修改，则为被修改记录所在的列表索引</param>
        /// <param name="err"></param>
        /// <returns></returns>
        public static bool saveBackupConfig(Config conf, Config oldConf, int type, int idx, out string err)
        {
            string operName = ClientConfig.currentUser;
            string operType = type == 1 ? "新增" : "修改";

            try
            {
                // A config without a name gets the current user name, a hyphen and a 17-digit
                // yyyyMMddHHmmssfff timestamp.
                if (string.IsNullOrWhiteSpace(conf.Name))
                {
                    conf.Name = ClientConfig.currentUser + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                }
                // Type 1 appends the config. Any other type replaces the entry at idx, so idx must
                // be a valid position in allConfs, or the exception goes to the catch below.
                if (type == 1)
                {
                    ConstConfig.allConfs.Add(conf);
                }
                else
                {
                    ConstConfig.allConfs[idx] = conf;
                }

                err = "";
                // Persists the whole list. err is reassigned by this call's out parameter.
                BackupUtil.saveBackupConfig(ConstConfig.allConfs, out err);
                string operDesc = "成功" + operType + "备份备份配置信息。";
                writeOprLogs(operName, operType + "备份配置", operDesc);

                // When editing, the old config's job and watchers are removed before the new
                // config's job and watcher are added, so the two replace them.
                if (oldConf != null)
                {
                    scheduler.SchedulerMgr.RemoveBackupJob(oldConf);
                    watcherService.DeleteWatchers(new List<Config>() { oldConf });
                }

                scheduler.SchedulerMgr.AddBackupJob(conf);
                watcherService.AddWatcher(conf);
                return true;
            }
            catch (Exception e)
            {
                // On any failure the error is logged, returned through err and written as a failed
                // operation log, and the method returns false.
                log.Error(e, "{0}备份配置信息失败，{1}{2}{3}", operType, e.Message, Environment.NewLine, e.StackTrace);
                err = operType + "备份配置信息失败，" + e.Message;
                writeOprLogs(operName, operType + "备份配置", err);
            }
            return false;
        }

        /// <summary>
        /// 修改备份配置的状态
        /// </summary>
        /// <param name="enabled"></param>
        /// <param name="idxes"></param>
        /// <returns></returns>
        public static bool changeBackupConfigStatus(bool enabled, List<int> idxes)
        {
            string operName = ClientConfig.currentUser;
            string operType = enabled ? "启用" : "停用";
            // Receives BackupUtil's out value. The caller never sees it.
            string err;

            // Enabled is not changed here. The list is saved as it stands, and then a job is added
            // or removed for each given index.
            try
            {
                //更新配置的启动状态
                BackupUtil.saveBackupConfig(ConstConfig.allConfs, out err);
                string operDesc = "成功" + operType + "备份备份配置信息。";
                writeOprLogs(operName, operType + "备份配置", operDesc);

                if (enabled)
                {
                    foreach (int idx in idxes)
                    {
                        //启用备份任务
                        scheduler.SchedulerMgr.AddBackupJob(ConstConfig.allConfs[idx]);
                    }
                }
                else
                {
                    foreach (int idx in idxes)
                    {
                        //删除备份任务
                        scheduler.SchedulerMgr.RemoveBackupJob(ConstConfig.allConfs[idx]);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error(e, operType + "备份配置信息失败，{0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace);
                err = operType + "备份配置信息失败，" + e.Message;
                writeOprLogs(operName, operType + "备份配置", err);
            }
            return false;
        }

        /// <summary>
        /// 删除备份配置
        /// </summary>
        public static bool removeBackupConfig(List<int> idxes)
        {
            string operName = ClientConfig.currentUser;
            string operType = "删除备份配置";

            try
            {
                // Keeps entries by position. For example, with four configs and idxes [1, 3],
                // entries 0 and 2 remain.
                List<Config> newConfs = ConstConfig.allConfs.Where((r, i) => !idxes.Contains(i)).ToList();
                BackupUtil.saveBackupConfig(newConfs);
                // When nothing is left, the log says the configs were cleared rather than deleted.
                string op = (newConfs == null || newConfs.Count == 0) ? "清理" : "删除";
                string operDesc = "成功" + op + "备份备份配置信息。";
                writeOprLogs(operName, operType, operDesc);

                // Jobs and watchers are removed through the old allConfs, because idxes refer to
                // positions in it. The shared list is replaced only afterwards, so an exception
                // before that leaves allConfs as it was.
                foreach (int idx in idxes)
                {
                    scheduler.SchedulerMgr.RemoveBackupJob(ConstConfig.allConfs[idx]);
                    watcherService.DeleteWatchers(new List<Config>() { ConstConfig.allConfs[idx] });
                }
                ConstConfig.allConfs = newConfs;
                return true;
            }
            catch (Exception e)
            {
                log.Error(e, "删除备份配置信息失败，{0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace);
                string operDesc = "删除备份配置信息失败，" + e.Message;
                writeOprLogs(operName, operType, operDesc);
            }
            return false;
        }

        /// <summary>
        /// 记录操作日志并通知界面
        /// </summary>
        public static void writeOprLogs(String oprName, String oprType, String oprDesc)
        {
            // The log is persisted first, and then the same entry goes to the UI as type "01".
            BackupUtil.writeOprLogs(oprName, oprType, oprDesc);
            OperationLog operLog = new OperationLog();
            operLog.OprTime = DateTime.Now;
            operLog.OprName = oprName;
            operLog.OprType = oprType;
            operLog.OprDesc = oprDesc;
            UpdateAction("01", operLog);
        }

        /// <summary>
        /// 执行全量备份
        /// </summary>
        /// <param name="confs"></param>
        public static bool execFullBackup(List<Config> confs)
        {
            // Every config runs even after an earlier one fails. The result is true only if each
            // backup succeeded, and it stays true for an empty list.
            bool allSucceeded = true;
            int i = 0;
            foreach (Config conf in confs)
            {
                i++;
                // The counter is 1-based, so the first selected plan is reported as number 1.
                UpdateAction("02", string.Format("开始执行被选中的第{0}条备份计划", i));
                string operType = "全量备份";
                string operDesc = null;
                bool result = BackupUtil.execFullBackup(conf);
                if (result)
                {
                    operDesc = "成功执行备份计划：" + LogUtil.BuildBackupDirAsString(conf, ",");
                }
                else
                {
                    operDesc = "执行备份计划失败：" + LogUtil.BuildBackupDirAsString(conf, ",");
                }
                writeOprLogs(ClientConfig.currentUser, operType, operDesc);
                allSucceeded &= result;
            }

            UpdateAction("02", "被选中的备份计划已全部执行结束");

            return allSucceeded;
        }


        /// <summary>
        /// 将配置变更通知服务端程序
        /// </summary>
        /// <param name="ccInfo"></param>
        public static void SendChangeInfoToServer(ConfigChangeInfo ccInfo)
        {
            // A new pipe client is created for each call and passed in as the work-item state, so
            // concurrent sends do not share a stream.
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                NamedPipeClientStream client = (NamedPipeClientStream)obj;
                try
                {
                    // Waits up to 1000 ms for the server. A timeout or any other error is only
                    // logged, and the caller is not told.
                    client.Connect(1000);

                    // Disposing the writer flushes the JSON onto the pipe. The finally block
                    // closes the pipe even when Connect failed.
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        writer.Write(JsonConvert.SerializeObject(ccInfo));
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "将配置变更发送到服务端异常，" + e.Message + Environment.NewLine + e.StackTrace);
                }
                finally
                {
                    client.Close();
                }

            }, new NamedPipeClientStream(".", ConstConfig.ServerPipeName, PipeDirection.InOut, PipeOptions.Asynchronous, System.Security.Principal.TokenImpersonationLevel.None));
        }

        /// <summary>
        /// Fills the message by type. Type 1 carries all of conf's values, 2 carries those values
        /// plus idxes[0], 3 carries only idxes, 4 carries idxes and conf.Enabled, and 5 or any
        /// other value carries only the type. Types 1, 2 and 4 read conf, and type 2 reads
        /// idxes[0].
        /// </summary>
        public static ConfigChangeInfo PopChangeInfo(int type, List<int> idxes, Config conf)
        {
            ConfigChangeInfo ccInfo = new ConfigChangeInfo();
            ccInfo.Type = type;
            switch (type)
            {
                case 1: ReadProperties(conf, ccInfo); break;
                case 2: ReadProperties(conf, ccInfo); ccInfo.Index = idxes[0]; break;
                case 3: ccInfo.Indexes = idxes; break;
                case 4: ccInfo.Indexes = idxes; ccInfo.addChangeContent("Enabled", conf.Enabled); break;
                case 5: break;
            }
            return ccInfo;
        }

        /// <summary>
        /// Adds each public property and public field of conf by name and current value, skipping
        /// NextFullBackupTimeEnum and NextIncBackupTimeEnum.
        /// </summary>
        private static void ReadProperties(Config conf, ConfigChangeInfo ccInfo)
        {
            foreach (PropertyInfo pi in conf.GetType().GetProperties())
            {
                if ("NextFullBackupTimeEnum".Equals(pi.Name) || "NextIncBackupTimeEnum".Equals(pi.Name))
                {
                    continue;
                }
                ccInfo.addChangeContent(pi.Name, pi.GetValue(conf));
            }

            foreach (FieldInfo fi in conf.GetType().GetFields())
            {
                ccInfo.addChangeContent(fi.Name, fi.GetValue(conf));
            }
        }

        /// <summary>
        /// 是否已有该应用的实例在运行
        /// </summary>
        /// <returns></returns>
        public static Process RunningInstance()
        {
            // Looks for another process with this process's name whose main module file matches
            // this assembly's location. It returns the first match, or null when there is none.
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                // Forward slashes in the location are changed to backslashes before the
                // comparison. Comparing the path means a same-named program in another folder is
                // not taken as a running instance.
                if ((process.Id != current.Id) &&
                  (Assembly.GetExecutingAssembly().Location.
                   Replace("/", "\\") == process.MainModule.FileName))
                {
                    return process;
                }
            }
            return null;
        }
        /// <summary>
        /// Win32 show command passed to ShowWindowAsync to restore and show the window.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;

        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// 当运行实例已存在时，显示正在运行的实例到最前端。
        /// </summary>
        /// <param name="instance"></param>
        public static void HandleRunningInstance(Process instance)
        {
            // The window is restored first, in case it is minimized, and then brought to the
            // foreground.
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// Returns the watcher service's dictionary, so InitClientService must have run.
        /// </summary>
        public static Dictionary<string, FileSystemWatcher> getWatchers()
        {
            return watcherService.getWatchers();
        }
    }
}
