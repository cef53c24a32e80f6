/*
 * Edits one backup plan in a modal dialog. The constructor copies an existing Config into the
 * controls, or keeps the defaults from InitializeComponent when given null. bOK_Click reads the
 * controls back into a new Config and stops at the first failed check, leaving the dialog open. It
 * sets Config and DialogResult.OK only when every check passes, so callers should read Config only
 * after ShowDialog returns OK. ClientUtil.getUnitType links the unit text in the combo boxes to
 * the numeric style codes stored in Config.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;
using backup.util;

namespace backup.client
{
    /// <summary>
    /// 备份计划编辑：名称、源与目标目录、全量备份、增量备份、开始时间与启用状态。
    /// </summary>
    public class BackupConfigForm : MetroForm
    {
        private Label lName;
        private TextBox tbName;
        private DataGridView dgvDirs;
        private DataGridViewTextBoxColumn sourceDirectory;
        private DataGridViewTextBoxColumn targetDirectory;
        private GroupBox gbFull;
        private CheckBox cbFullOpened;
        private ComboBox cbFullUnit;
        private Label lFullTimes;
        private TextBox tbFullTimes;
        private Label lFullDays;
        private NumericUpDown nudFullDays;
        private Label lFullMonthDay;
        private NumericUpDown nudFullMonthDay;
        private CheckBox[] cbWeekDays;
        private GroupBox gbInc;
        private CheckBox cbIncOpened;
        private ComboBox cbIncUnit;
        private Label lIncFrequency;
        private NumericUpDown nudIncFrequency;
        private Label lStartTime;
        private DateTimePicker dtpStartTime;
        private CheckBox cbEnabled;
        private Button bOK;
        private Button bCancel;

        /// <summary>
        /// 确定后的备份计划
        /// </summary>
        public Config Config { get; private set; }

        /// <param name="conf">被编辑的计划，新增时为 null</param>
        public BackupConfigForm(Config conf)
        {
            InitializeComponent();
            if (conf == null)
            {
                return;
            }
            tbName.Text = conf.Name;
            conf.backupDirs.ForEach(p => dgvDirs.Rows.Add(p.SourceDirectory, p.TargetDirectory));
            cbFullOpened.Checked = conf.FullBackupOpened;
            // Shows the unit whose getUnitType code equals the stored style. A code that no item
            // maps to falls back to 天.
            cbFullUnit.SelectedItem = cbFullUnit.Items.Cast<string>().FirstOrDefault(u => ClientUtil.getUnitType(u) == conf.FullBackupStyle) ?? "天";
            tbFullTimes.Text = String.Join(",", conf.FullDayBackupTimeList);
            // NumericUpDown rejects values below its Minimum of 1, so a stored 0 is shown as 1.
            nudFullDays.Value = Math.Max(1, conf.FullBackupFrequencyPerDay);
            nudFullMonthDay.Value = Math.Max(1, conf.FullBackupFrequencyPerMonth);
            // Each stored day indexes cbWeekDays directly: 0 is 周日 and 6 is 周六.
            conf.FullBackupWeekList.ForEach(d => cbWeekDays[d].Checked = true);
            cbIncOpened.Checked = conf.IncBackupOpened;
            cbIncUnit.SelectedItem = cbIncUnit.Items.Cast<string>().FirstOrDefault(u => ClientUtil.getUnitType(u) == conf.IncBackupStyle) ?? "小时";
            // Only one stored frequency belongs to the incremental style. Style 4 reads the month
            // field, 2 the day field, and anything else the hour field. For example, style 2 with
            // IncDayBackupFrequency 0 shows 1.
            nudIncFrequency.Value = Math.Max(1, conf.IncBackupStyle == 4 ? conf.IncMonthBackupFrequency
                : conf.IncBackupStyle == 2 ? conf.IncDayBackupFrequency : conf.IncHourBackupFrequency);
            // The picker rejects values before its MinDate, so a start time such as
            // default(DateTime) is shown as the current time instead.
            dtpStartTime.Value = conf.StartTime < dtpStartTime.MinDate ? DateTime.Now : conf.StartTime;
            cbEnabled.Checked = conf.Enabled;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            // A fresh Config is built, so the object passed to the constructor is never modified,
            // and a failed check leaves Config as it was.
            Config conf = new Config();
            conf.Name = tbName.Text;
            foreach (DataGridViewRow row in dgvDirs.Rows)
            {
                if (row.IsNewRow)
                {
                    continue;
                }
                DirectoriesPair pair = new DirectoriesPair(Convert.ToString(row.Cells[0].Value), Convert.ToString(row.Cells[1].Value));
                if (string.IsNullOrWhiteSpace(pair.SourceDirectory) || string.IsNullOrWhiteSpace(pair.TargetDirectory))
                {
                    MessageBox.Show("请同时指定备份的源目录与目标目录", "备份配置校验提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The checks run left to right and stop at the first false. The source is checked
                // with type 1 and the target with DirType.SAVE, and this method shows no message
                // of its own.
                if (!ClientUtil.confirmRemoteUser(pair.SourceDirectory) || !ClientUtil.confirmRemoteUser(pair.TargetDirectory)
                    || !ClientUtil.remoteFolderConfirm(pair, 1, "源目录", this) || !ClientUtil.remoteFolderConfirm(pair, DirectoriesPair.DirType.SAVE, "目标目录", this))
                {
                    return;
                }
                conf.backupDirs.Add(pair);
            }
            if (conf.backupDirs.Count == 0)
            {
                MessageBox.Show("请至少指定一组备份的源目录与目标目录", "备份配置校验提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DateTime time;
            // Splits on ASCII comma, full-width comma and space, dropping empty pieces:
            // "02:00，14:30 ," gives ["02:00", "14:30"]. Empty text gives an empty list, which
            // passes the check below.
            conf.FullDayBackupTimeList = tbFullTimes.Text.Split(new char[] { ',', '，', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Each entry must match HH:mm exactly, so "24:00" or "02:00:00" fails.
            if (conf.FullDayBackupTimeList.Any(t => !DateTime.TryParseExact(t, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)))
            {
                MessageBox.Show("备份时间的格式为 HH:mm，多个时间以逗号分隔", "备份配置校验提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            conf.FullBackupOpened = cbFullOpened.Checked;
            conf.FullBackupStyle = ClientUtil.getUnitType(cbFullUnit.Text);
            conf.FullBackupFrequencyPerDay = (int)nudFullDays.Value;
            conf.FullBackupWeekList = Enumerable.Range(0, 7).Where(d => cbWeekDays[d].Checked).ToList();
            conf.FullBackupFrequencyPerMonth = (int)nudFullMonthDay.Value;
            conf.IncBackupOpened = cbIncOpened.Checked;
            conf.IncBackupStyle = ClientUtil.getUnitType(cbIncUnit.Text);
            // Only the frequency for the chosen incremental style is kept and the others are
            // zeroed. Style 2 with 3 in the box stores day 3, hour 0 and month 0.
            conf.IncHourBackupFrequency = conf.IncBackupStyle == 1 ? (int)nudIncFrequency.Value : 0;
            conf.IncDayBackupFrequency = conf.IncBackupStyle == 2 ? (int)nudIncFrequency.Value : 0;
            conf.IncMonthBackupFrequency = conf.IncBackupStyle == 4 ? (int)nudIncFrequency.Value : 0;
            conf.StartTime = dtpStartTime.Value;
            conf.Enabled = cbEnabled.Checked;
            // Config is set first, because setting DialogResult closes the modal dialog and the
            // caller then reads Config.
            this.Config = conf;
            DialogResult = DialogResult.OK;
        }

        private static Label NewLabel(string text, int x, int y)
        {
            Label label = new System.Windows.Forms.Label();
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(x, y + 3);
            label.Text = text;
            return label;
        }

        private static NumericUpDown NewNumber(int max, int x, int y)
        {
            NumericUpDown number = new System.Windows.Forms.NumericUpDown();
            number.Location = new System.Drawing.Point(x, y);
            number.Maximum = max;
            number.Minimum = 1;
            number.Size = new System.Drawing.Size(60, 21);
            return number;
        }

        private static ComboBox NewUnits(string[] units, int x, int y)
        {
            ComboBox combo = new System.Windows.Forms.ComboBox();
            // DropDownList allows only the listed units, and SelectedIndex 0 makes the first unit
            // the default, so getUnitType always receives one of the given strings.
            combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            combo.Items.AddRange(units);
            combo.Location = new System.Drawing.Point(x, y);
            combo.SelectedIndex = 0;
            combo.Size = new System.Drawing.Size(60, 20);
            return combo;
        }

        /// <summary>
        /// Sets the defaults a new plan starts from: full backup on at 02:00, incremental off, plan
        /// enabled. Week boxes follow 日一二三四五六 at x = 15 + i × 62, so 周三 (i = 3) sits at x = 201.
        /// bOK has no DialogResult, so only bOK_Click closes the form through it, while bCancel
        /// (also the CancelButton) closes it on click or Esc without setting Config.
        /// </summary>
        private void InitializeComponent()
        {
            this.lName = NewLabel("计划名称", 20, 30);
            this.tbName = new System.Windows.Forms.TextBox();
            this.dgvDirs = new System.Windows.Forms.DataGridView();
            this.sourceDirectory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.targetDirectory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbFull = new System.Windows.Forms.GroupBox();
            this.cbFullOpened = new System.Windows.Forms.CheckBox();
            this.cbFullUnit = NewUnits(new string[] { "天", "周", "月" }, 130, 18);
            this.lFullTimes = NewLabel("备份时间", 210, 18);
            this.tbFullTimes = new System.Windows.Forms.TextBox();
            this.lFullDays = NewLabel("每隔天数", 15, 50);
            this.nudFullDays = NewNumber(365, 80, 50);
            this.lFullMonthDay = NewLabel("每月第几天", 160, 50);
            this.nudFullMonthDay = NewNumber(31, 240, 50);
            this.cbWeekDays = "日一二三四五六".Select((d, i) => new CheckBox() { AutoSize = true, Text = "周" + d, Location = new System.Drawing.Point(15 + i * 62, 80) }).ToArray();
            this.gbInc = new System.Windows.Forms.GroupBox();
            this.cbIncOpened = new System.Windows.Forms.CheckBox();
            this.cbIncUnit = NewUnits(new string[] { "小时", "天", "月" }, 130, 18);
            this.lIncFrequency = NewLabel("每隔", 210, 18);
            this.nudIncFrequency = NewNumber(1000, 250, 18);
            this.lStartTime = NewLabel("开始时间", 20, 370);
            this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.cbEnabled = new System.Windows.Forms.CheckBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDirs)).BeginInit();
            this.gbFull.SuspendLayout();
            this.gbInc.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(90, 30);
            this.tbName.Size = new System.Drawing.Size(250, 21);
            // 
            // dgvDirs
            // 
            this.dgvDirs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDirs.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dgvDirs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.sourceDirectory, this.targetDirectory });
            this.dgvDirs.Location = new System.Drawing.Point(20, 60);
            this.dgvDirs.RowHeadersVisible = false;
            this.dgvDirs.Size = new System.Drawing.Size(480, 110);
            this.sourceDirectory.HeaderText = "源目录";
            this.targetDirectory.HeaderText = "目标目录";
            // 
            // gbFull
            // 
            this.cbFullOpened.AutoSize = true;
            this.cbFullOpened.Checked = true;
            this.cbFullOpened.Location = new System.Drawing.Point(15, 20);
            this.cbFullOpened.Text = "开启全量备份";
            this.tbFullTimes.Location = new System.Drawing.Point(270, 18);
            this.tbFullTimes.Size = new System.Drawing.Size(190, 21);
            this.tbFullTimes.Text = "02:00";
            this.gbFull.Controls.AddRange(new Control[] { this.cbFullOpened, this.cbFullUnit, this.lFullTimes, this.tbFullTimes,
                this.lFullDays, this.nudFullDays, this.lFullMonthDay, this.nudFullMonthDay });
            this.gbFull.Controls.AddRange(this.cbWeekDays);
            this.gbFull.Location = new System.Drawing.Point(20, 180);
            this.gbFull.Size = new System.Drawing.Size(480, 110);
            this.gbFull.Text = "全量备份";
            // 
            // gbInc
            // 
            this.cbIncOpened.AutoSize = true;
            this.cbIncOpened.Location = new System.Drawing.Point(15, 20);
            this.cbIncOpened.Text = "开启增量备份";
            this.gbInc.Controls.AddRange(new Control[] { this.cbIncOpened, this.cbIncUnit, this.lIncFrequency, this.nudIncFrequency });
            this.gbInc.Location = new System.Drawing.Point(20, 300);
            this.gbInc.Size = new System.Drawing.Size(480, 55);
            this.gbInc.Text = "增量备份";
            // 
            // dtpStartTime
            // 
            this.dtpStartTime.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStartTime.Location = new System.Drawing.Point(90, 370);
            this.dtpStartTime.Size = new System.Drawing.Size(150, 21);
            // 
            // cbEnabled
            // 
            this.cbEnabled.AutoSize = true;
            this.cbEnabled.Checked = true;
            this.cbEnabled.Location = new System.Drawing.Point(260, 372);
            this.cbEnabled.Text = "启用";
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(344, 410);
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.Text = "确定";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(425, 410);
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.Text = "取消";
            // 
            // BackupConfigForm
            // 
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(520, 450);
            this.Controls.AddRange(new Control[] { this.lName, this.tbName, this.dgvDirs, this.gbFull, this.gbInc,
                this.lStartTime, this.dtpStartTime, this.cbEnabled, this.bOK, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupConfigForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "备份计划";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDirs)).EndInit();
            this.gbFull.ResumeLayout(false);
            this.gbInc.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
