/*
 * Hosts the plan list and the tool dialogs. Each plan change is saved through ClientUtil, sent to
 * the service with a change type (1 add, 2 modify, 3 delete, 4 status, 5 for an import) and then
 * redrawn from ConstConfig.allConfs. RefreshPlans fills row i from allConfs[i], which is how
 * selected rows become plan indexes. Log lines and progress text reach ShowAction from
 * ClientUtil.UpdateAction or from a background named-pipe listener, and are marshalled onto the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MetroFramework.Forms;
using Newtonsoft.Json;
using NLog;
using backup.util;

namespace backup.client
{
    /// <summary>
    /// 主窗口：备份计划列表及其操作、各管理对话框的入口、操作日志与状态栏。
    /// 每项计划变更都经 ClientUtil 保存，并发送给服务端。
    /// </summary>
    public class MainForm : MetroForm
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private Label lTitle;
        private Panel panel1;
        private DataGridView dgvPlans;
        private DataGridViewTextBoxColumn planName;
        private DataGridViewTextBoxColumn planDirs;
        private DataGridViewTextBoxColumn planStatus;
        private FlowLayoutPanel flpPlanButtons;
        private Button bAdd;
        private Button bModify;
        private Button bDelete;
        private Button bEnable;
        private Button bDisable;
        private Button bBackupNow;
        private FlowLayoutPanel flpToolButtons;
        private Button bRestore;
        private Button bConfigInpAndExp;
        private Button bFirewall;
        private Button bGroupPolicy;
        private Button bTransfer;
        private Button bUsers;
        private GroupBox gbLogs;
        private ListBox lbLogs;
        private Label lStatus;

        public MainForm()
        {
            // Controls must exist before ShowAction is hooked up, and ConstConfig.allConfs must
            // already be loaded for RefreshPlans.
            InitializeComponent();
            ClientUtil.UpdateAction = ShowAction;
            RefreshPlans();
            StartPipeServer();
        }

        /// <summary>
        /// 显示操作日志（"01"：OperationLog 或其 JSON）与执行进度（"02"），在界面线程上执行。
        /// </summary>
        private void ShowAction(string type, object msg)
        {
            // Calls from the pipe thread arrive off the UI thread. BeginInvoke queues the same
            // call on the UI thread without making the caller wait.
            if (InvokeRequired)
            {
                BeginInvoke(new ClientUtil.UpdateClientInterface(ShowAction), type, msg);
                return;
            }
            if ("01".Equals(type))
            {
                // An in-process caller may pass an OperationLog. The pipe passes JSON text, for
                // which the as cast gives null and the text is deserialized instead.
                OperationLog ol = msg as OperationLog ?? JsonConvert.DeserializeObject<OperationLog>(msg.ToString());
                // Inserted at index 0 so the newest entry is on top.
                lbLogs.Items.Insert(0, String.Format("{0:yyyy-MM-dd HH:mm:ss}  {1}  {2}  {3}", ol.OprTime, ol.OprName, ol.OprType, ol.OprDesc));
            }
            else if ("02".Equals(type))
            {
                lStatus.Text = msg.ToString();
            }
        }

        /// <summary>
        /// 接收服务端推送的操作日志："01" + JSON
        /// </summary>
        private void StartPipeServer()
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Only one instance exists at a time and it is recreated after each
                        // message, so clients are served one after another.
                        using (NamedPipeServerStream server = new NamedPipeServerStream(ConstConfig.ClientPipeName, PipeDirection.InOut, 1))
                        {
                            server.WaitForConnection();
                            // ReadToEnd returns once the client closes its end, so each connection
                            // carries one message.
                            string msg = new StreamReader(server).ReadToEnd();
                            // The first two characters are the type and the rest is the body:
                            // "01{...}" becomes ShowAction("01", "{...}"). A message of two
                            // characters or fewer is dropped.
                            if (msg.Length > 2)
                            {
                                ShowAction(msg.Substring(0, 2), msg.Substring(2));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the loop, and with it the listening thread, for the rest
                    // of the run.
                    log.Error(e, "接收服务端日志的管道异常，" + e.Message);
                }
            });
            // A background thread does not keep the process alive once the window closes.
            thread.IsBackground = true;
            thread.Start();
        }

        private void RefreshPlans()
        {
            dgvPlans.Rows.Clear();
            foreach (Config conf in ConstConfig.allConfs)
            {
                dgvPlans.Rows.Add(conf.Name, LogUtil.BuildBackupDirAsString(conf, ","), conf.Enabled ? "启用" : "停用");
            }
        }

        private List<int> SelectedIndexes()
        {
            // Sorted ascending, so selecting rows 3 then 1 gives [1, 3]. Callers just stop on an
            // empty list, since the message has already been shown.
            List<int> idxes = dgvPlans.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToList();
            if (idxes.Count == 0)
            {
                MessageBox.Show("请首先选择备份计划！", "备份计划提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return idxes;
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            EditPlan(null, -1);
        }

        private void bModify_Click(object sender, EventArgs e)
        {
            List<int> idxes = SelectedIndexes();
            if (idxes.Count > 0)
            {
                // Only the lowest selected plan is edited.
                EditPlan(ConstConfig.allConfs[idxes[0]], idxes[0]);
            }
        }

        /// <summary>
        /// 新增（oldConf 为 null）或修改第 idx 项备份计划
        /// </summary>
        private void EditPlan(Config oldConf, int idx)
        {
            using (BackupConfigForm form = new BackupConfigForm(oldConf))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Type 1 is a new plan, whose idx stays -1, and type 2 is a change to plan idx.
                // The same type goes to the save and to the change sent to the service.
                int type = oldConf == null ? 1 : 2;
                string err;
                if (ClientUtil.saveBackupConfig(form.Config, oldConf, type, idx, out err))
                {
                    ClientUtil.SendChangeInfoToServer(ClientUtil.PopChangeInfo(type, new List<int>() { idx }, form.Config));
                }
                else
                {
                    MessageBox.Show(err, "备份计划提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // Reached only after OK; Cancel returns above without a redraw.
            RefreshPlans();
        }

        private void bDelete_Click(object sender, EventArgs e)
        {
            List<int> idxes = SelectedIndexes();
            if (idxes.Count > 0 && ClientUtil.removeBackupConfig(idxes))
            {
                ClientUtil.SendChangeInfoToServer(ClientUtil.PopChangeInfo(3, idxes, null));
            }
            RefreshPlans();
        }

        private void bEnable_Click(object sender, EventArgs e)
        {
            ChangeStatus(true);
        }

        private void bDisable_Click(object sender, EventArgs e)
        {
            ChangeStatus(false);
        }

        private void ChangeStatus(bool enabled)
        {
            List<int> idxes = SelectedIndexes();
            if (idxes.Count == 0)
            {
                return;
            }
            // Flags change in memory before the save, so the redraw shows them whatever
            // changeBackupConfigStatus returns. The service gets type 4 with every selected index
            // and the first selected plan.
            idxes.ForEach(i => ConstConfig.allConfs[i].Enabled = enabled);
            if (ClientUtil.changeBackupConfigStatus(enabled, idxes))
            {
                ClientUtil.SendChangeInfoToServer(ClientUtil.PopChangeInfo(4, idxes, ConstConfig.allConfs[idxes[0]]));
            }
            RefreshPlans();
        }

        private void bBackupNow_Click(object sender, EventArgs e)
        {
            List<int> idxes = SelectedIndexes();
            if (idxes.Count > 0)
            {
                ClientUtil.execFullBackup(idxes.Select(i => ConstConfig.allConfs[i]).ToList());
            }
        }

        private void bRestore_Click(object sender, EventArgs e)
        {
            using (BackupAndRestore form = new BackupAndRestore())
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// 导入后重新加载备份计划、任务与监控器，并通知服务端：先全部删除，再逐个新增
        /// </summary>
        private void bConfigInpAndExp_Click(object sender, EventArgs e)
        {
            using (ConfigInpAndExp form = new ConfigInpAndExp())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
            }
            // Runs after the import dialog is disposed; the plans are reloaded before the change
            // list is built from them.
            ConstConfig.InitConfig(ConstConfig.BasePath);
            ClientUtil.InitClientService();
            List<ConfigChangeInfo> changes = new List<ConfigChangeInfo>() { ClientUtil.PopChangeInfo(5, null, null) };
            changes.AddRange(ConstConfig.allConfs.Select(conf => ClientUtil.PopChangeInfo(1, null, conf)));
            // The service takes one change at a time and in order: each is sent once the one
            // before has had time to arrive.
            ThreadPool.QueueUserWorkItem(obj => changes.ForEach(change =>
            {
                // Runs on a pool thread so the pauses never block the UI. Three plans give four
                // messages, about 6 s in all, and RefreshPlans below does not wait for them.
                ClientUtil.SendChangeInfoToServer(change);
                Thread.Sleep(1500);
            }));
            RefreshPlans();
        }

        private void bFirewall_Click(object sender, EventArgs e)
        {
            // The firewall dialog opens only when CheckFirewallStatus returns true.
            if (ClientUtil.CheckFirewallStatus())
            {
                using (FirewallConfigureForm form = new FirewallConfigureForm())
                {
                    form.ShowDialog(this);
                }
            }
        }

        private void bGroupPolicy_Click(object sender, EventArgs e)
        {
            using (GPBackupAndRestore form = new GPBackupAndRestore())
            {
                form.ShowDialog(this);
            }
        }

        private void bTransfer_Click(object sender, EventArgs e)
        {
            using (TransferConfigureForm form = new TransferConfigureForm())
            {
                form.ShowDialog(this);
            }
        }

        private void bUsers_Click(object sender, EventArgs e)
        {
            using (UserManagement form = new UserManagement())
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// AutoSize lets each button fit its text inside the flow panels, which place the buttons
        /// left to right.
        /// </summary>
        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new System.Windows.Forms.Button();
            button.AutoSize = true;
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Builds a fixed layout with a read-only, full-row-select plan grid that has no user add
        /// row, so rows come only from RefreshPlans. Columns share the width 25:60:15, and the log
        /// list fills its group box.
        /// </summary>
        private void InitializeComponent()
        {
            this.lTitle = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgvPlans = new System.Windows.Forms.DataGridView();
            this.planName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.planDirs = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.planStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.flpPlanButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.bAdd = NewButton("新增", this.bAdd_Click);
            this.bModify = NewButton("编辑", this.bModify_Click);
            this.bDelete = NewButton("删除", this.bDelete_Click);
            this.bEnable = NewButton("启用", this.bEnable_Click);
            this.bDisable = NewButton("停用", this.bDisable_Click);
            this.bBackupNow = NewButton("立即备份", this.bBackupNow_Click);
            this.flpToolButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.bRestore = NewButton("备份恢复", this.bRestore_Click);
            this.bConfigInpAndExp = NewButton("备份计划导入导出", this.bConfigInpAndExp_Click);
            this.bFirewall = NewButton("防火墙端口", this.bFirewall_Click);
            this.bGroupPolicy = NewButton("组策略备份", this.bGroupPolicy_Click);
            this.bTransfer = NewButton("共享文件迁移", this.bTransfer_Click);
            this.bUsers = NewButton("用户管理", this.bUsers_Click);
            this.gbLogs = new System.Windows.Forms.GroupBox();
            this.lbLogs = new System.Windows.Forms.ListBox();
            this.lStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlans)).BeginInit();
            this.gbLogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // lTitle
            // 
            this.lTitle.AutoSize = true;
            this.lTitle.Location = new System.Drawing.Point(15, 15);
            this.lTitle.Text = ClientConfig.BACKUP_FORM_TITLE;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Size = new System.Drawing.Size(800, 5);
            // 
            // flpToolButtons
            // 
            this.flpToolButtons.Controls.AddRange(new Control[] { this.bRestore, this.bConfigInpAndExp, this.bFirewall, this.bGroupPolicy, this.bTransfer, this.bUsers });
            this.flpToolButtons.Location = new System.Drawing.Point(20, 40);
            this.flpToolButtons.Size = new System.Drawing.Size(760, 32);
            // 
            // dgvPlans
            // 
            this.dgvPlans.AllowUserToAddRows = false;
            this.dgvPlans.AllowUserToDeleteRows = false;
            this.dgvPlans.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvPlans.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dgvPlans.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.planName, this.planDirs, this.planStatus });
            this.dgvPlans.Location = new System.Drawing.Point(20, 80);
            this.dgvPlans.ReadOnly = true;
            this.dgvPlans.RowHeadersVisible = false;
            this.dgvPlans.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvPlans.Size = new System.Drawing.Size(760, 220);
            // 
            // planName, planDirs, planStatus
            // 
            this.planName.HeaderText = "计划名称";
            this.planName.FillWeight = 25;
            this.planDirs.HeaderText = "备份目录";
            this.planDirs.FillWeight = 60;
            this.planStatus.HeaderText = "状态";
            this.planStatus.FillWeight = 15;
            // 
            // flpPlanButtons
            // 
            this.flpPlanButtons.Controls.AddRange(new Control[] { this.bAdd, this.bModify, this.bDelete, this.bEnable, this.bDisable, this.bBackupNow });
            this.flpPlanButtons.Location = new System.Drawing.Point(20, 305);
            this.flpPlanButtons.Size = new System.Drawing.Size(760, 32);
            // 
            // gbLogs
            // 
            this.gbLogs.Controls.Add(this.lbLogs);
            this.gbLogs.Location = new System.Drawing.Point(20, 340);
            this.gbLogs.Size = new System.Drawing.Size(760, 180);
            this.gbLogs.Text = "操作日志";
            // 
            // lbLogs
            // 
            this.lbLogs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbLogs.HorizontalScrollbar = true;
            // 
            // lStatus
            // 
            this.lStatus.AutoSize = true;
            this.lStatus.Location = new System.Drawing.Point(20, 530);
            this.lStatus.Text = "就绪";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 555);
            this.Controls.AddRange(new Control[] { this.panel1, this.lTitle, this.flpToolButtons, this.dgvPlans, this.flpPlanButtons, this.gbLogs, this.lStatus });
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "备份客户端 " + ClientConfig.BACKUP_UTIL_VERSION;
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlans)).EndInit();
            this.gbLogs.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
