/*
 * Lets an administrator pick a historical backup folder and a restore target, then copies the
 * backup into that target. Picking the backup folder parses its path and looks through the loaded
 * backup plans to suggest, as the target, the directory the item was originally backed up from.
 * The restore button checks both paths and confirms each through ClientUtil. It then builds the
 * final target by taking the backup folder name without its version suffix and appending it,
 * writes an operation log, and calls BackupUtil.execCopy. For non-administrators the constructor
 * passes the form to FormHelper.DisableControl.
 */
using backup.util;
using NLog;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace backup.client
{
    /// <summary>
    /// Dialog that copies one historical backup folder back into a target directory and logs the
    /// operation.
    /// </summary>
    public class BackupAndRestore : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Class-wide NLog logger; bRestore_Click sends it the same text it writes to the operation
        /// log.
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Container for designer-created components such as the binding source, released in
        /// Dispose.
        /// </summary>
        private IContainer components = null;

        private GroupBox gbRestore;
        private Button bTargetDir;
        private Button bHisBackup;
        private Button bRestore;
        private TextBox tbTargetDir;
        private TextBox tbHisBackup;
        private Label lTargetDir;
        private Label lHisBackup;
        private BindingSource userInfoBindingSource;
        private Label label4;
        private Panel panel1;

        public BackupAndRestore()
        {
            // The controls must be created here before DisableControl runs, or there would be
            // nothing on the form to disable.
            this.InitializeComponent();
            if (!ClientConfig.currentUserIsAdmin)
            {
                FormHelper.DisableControl(this);
            }
        }

        /// <summary>
        /// Sets the backup source and may also overwrite the target box with a suggestion. If
        /// confirmRemoteUser declines the chosen path, both text boxes are left unchanged.
        /// </summary>
        private void bHisBackup_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            DialogResult result = folder.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                if (!ClientUtil.confirmRemoteUser(folder.SelectedPath))
                {
                    return;
                }
                this.tbHisBackup.Text = folder.SelectedPath;
                string hisDir = tbHisBackup.Text;
                // Splits a backup folder path of the form <root>\full|add\<name>-20<12 digits>.
                // Group 1 is the backup target root and group 3 is the item name. For
                // D:\bak\full\docs-20 followed by 12 digits, the root is D:\bak and the name is
                // docs.
                string pattern = @"^(.*)\\(full|add)\\([^\\]*)-20([0-9]{12})";
                Match m = Regex.Match(hisDir, pattern);
                if (m.Groups.Count >= 4)
                {
                    string itemTargetDir = m.Groups[1].Value;
                    string itemName = m.Groups[3].Value;
                    // This suggests a restore target. A plan entry matches when its target equals
                    // the root and its source ends in \<name>. The suggestion is the parent of
                    // that source, so C:\work\docs gives C:\work. If several entries match, the
                    // last one wins.
                    foreach (Config backupConfig in ConstConfig.allConfs)
                    {
                        foreach (DirectoriesPair dirPair in backupConfig.backupDirs)
                        {
                            // string.Equals is an ordinal, case-sensitive comparison, so a plan
                            // target of d:\bak does not match a parsed root of D:\bak.
                            if (dirPair.TargetDirectory.Equals(itemTargetDir) &&
                                dirPair.SourceDirectory.EndsWith("\\" + itemName))
                            {
                                // Worked numbers: SourceDirectory C:\work\docs has length 12 and
                                // the name docs has length 4, so Substring(0, 12 - 4 - 1) keeps
                                // the first 7 characters, C:\work.
                                tbTargetDir.Text = dirPair.SourceDirectory.Substring(0,
                                    dirPair.SourceDirectory.Length - itemName.Length - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the target box directly and replaces any suggestion made by bHisBackup_Click; a
        /// declined remote-user check keeps the old value.
        /// </summary>
        private void bTargetDir_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            DialogResult result = folder.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                if (!ClientUtil.confirmRemoteUser(folder.SelectedPath))
                {
                    return;
                }
                this.tbTargetDir.Text = folder.SelectedPath;
            }
        }

        /// <summary>
        /// Runs the restore from the two text boxes. Validation stops at the first empty or
        /// declined path, and no log is written and no copy is made in that case.
        /// </summary>
        private void bRestore_Click(object sender, EventArgs e)
        {
            string sourceDir = this.tbHisBackup.Text;
            string targetDir = this.tbTargetDir.Text;
            // This pair holds the raw text box values and is used only for the two confirmations;
            // the copy uses copyDirPair, which carries the adjusted target.
            DirectoriesPair dirPair = new DirectoriesPair(sourceDir, targetDir);
            // Both paths are checked in order, source first, so each message points to the first
            // missing or declined path.
            if (string.IsNullOrWhiteSpace(sourceDir))
            {
                MessageBox.Show("请指定恢复数据的源路径", "恢复操作提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (!ClientUtil.remoteFolderConfirm(dirPair, 1, "历史备份路径", this))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(targetDir))
            {
                MessageBox.Show("请指定恢复数据的目标路径", "恢复操作提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (!ClientUtil.remoteFolderConfirm(dirPair, DirectoriesPair.DirType.SAVE, "目标路径", this))
            {
                return;
            }
            // A trailing backslash gives an empty last name. An empty source name means its
            // contents are copied straight into the target.
            string sourceLastDirName = sourceDir.EndsWith(@"\") ? string.Empty :
                sourceDir.Substring(sourceDir.LastIndexOf(@"\") + 1);
            // When there is no backslash, LastIndexOf returns -1 and Substring(0) keeps the whole
            // text. For example, E:\restore gives restore.
            string targetLastDirName = targetDir.EndsWith(@"\") ? string.Empty :
                targetDir.Substring(targetDir.LastIndexOf(@"\") + 1);
            // Strips the trailing -<version> suffix from the backup folder name, so docs-<digits>
            // becomes docs. A name that has no dash, or only a leading one, is kept as is.
            int versionIndex = sourceLastDirName.LastIndexOf("-");
            if (versionIndex > 0)
            {
                sourceLastDirName = sourceLastDirName.Substring(0, versionIndex);
            }
            // Appends the item name unless the target already ends in it. For example, source
            // ...\docs-<digits> with target E:\restore gives E:\restore\docs, while target
            // E:\restore\docs stays unchanged.
            if (!sourceLastDirName.Equals(targetLastDirName) && !sourceDir.EndsWith(@"\"))
            {
                // A separator is added only when the target lacks one, so E:\restore\ becomes
                // E:\restore\docs without a doubled backslash. Because the match is
                // case-sensitive, a target ending in Docs still gets docs appended.
                targetDir = targetDir + (targetDir.EndsWith(@"\") ? string.Empty : @"\") + sourceLastDirName;
            }

            // Pairs the unchanged backup folder with the adjusted target for the copy.
            DirectoriesPair copyDirPair = new DirectoriesPair(sourceDir, targetDir);
            // 记录操作日志
            string logContent = string.Format("执行从备份目录（{0}）到目标目录（{1}）的恢复操作。", sourceDir, targetDir);
            // The log is written before the copy, so it records the attempt even if the copy
            // throws.
            ClientUtil.writeOprLogs("Admin", "备份恢复", logContent);
            log.Info(logContent);
            // 执行备份拷贝操作
            BackupUtil.execCopy(copyDirPair);
            // Shown once execCopy returns without throwing.
            MessageBox.Show("恢复操作执行成功！", "恢复操作提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Releases the designer component container, then lets the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the three button handlers, so renaming a handler means
        /// updating its Click registration here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbRestore = new System.Windows.Forms.GroupBox();
            this.bTargetDir = new System.Windows.Forms.Button();
            this.bHisBackup = new System.Windows.Forms.Button();
            this.bRestore = new System.Windows.Forms.Button();
            this.tbTargetDir = new System.Windows.Forms.TextBox();
            this.tbHisBackup = new System.Windows.Forms.TextBox();
            this.lTargetDir = new System.Windows.Forms.Label();
            this.lHisBackup = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.userInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.gbRestore.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // gbRestore
            // 
            this.gbRestore.Controls.Add(this.bTargetDir);
            this.gbRestore.Controls.Add(this.bHisBackup);
            this.gbRestore.Controls.Add(this.bRestore);
            this.gbRestore.Controls.Add(this.tbTargetDir);
            this.gbRestore.Controls.Add(this.tbHisBackup);
            this.gbRestore.Controls.Add(this.lTargetDir);
            this.gbRestore.Controls.Add(this.lHisBackup);
            this.gbRestore.Location = new System.Drawing.Point(28, 51);
            this.gbRestore.Name = "gbRestore";
            this.gbRestore.Size = new System.Drawing.Size(463, 100);
            this.gbRestore.TabIndex = 8;
            this.gbRestore.TabStop = false;
            this.gbRestore.Text = "备份恢复";
            // 
            // bTargetDir
            // 
            this.bTargetDir.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.bTargetDir.Location = new System.Drawing.Point(332, 55);
            this.bTargetDir.Name = "bTargetDir";
            this.bTargetDir.Size = new System.Drawing.Size(23, 23);
            this.bTargetDir.TabIndex = 10;
            this.bTargetDir.Text = "...";
            this.bTargetDir.UseVisualStyleBackColor = true;
            this.bTargetDir.Click += new System.EventHandler(this.bTargetDir_Click);
            // 
            // bHisBackup
            // 
            this.bHisBackup.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.bHisBackup.Location = new System.Drawing.Point(332, 26);
            this.bHisBackup.Name = "bHisBackup";
            this.bHisBackup.Size = new System.Drawing.Size(23, 23);
            this.bHisBackup.TabIndex = 8;
            this.bHisBackup.Text = "...";
            this.bHisBackup.UseVisualStyleBackColor = true;
            this.bHisBackup.Click += new System.EventHandler(this.bHisBackup_Click);
            // 
            // bRestore
            // 
            this.bRestore.Location = new System.Drawing.Point(373, 56);
            this.bRestore.Name = "bRestore";
            this.bRestore.Size = new System.Drawing.Size(67, 23);
            this.bRestore.TabIndex = 11;
            this.bRestore.Text = "恢复";
            this.bRestore.UseVisualStyleBackColor = true;
            this.bRestore.Click += new System.EventHandler(this.bRestore_Click);
            // 
            // tbTargetDir
            // 
            this.tbTargetDir.Location = new System.Drawing.Point(111, 56);
            this.tbTargetDir.Name = "tbTargetDir";
            this.tbTargetDir.Size = new System.Drawing.Size(224, 21);
            this.tbTargetDir.TabIndex = 9;
            // 
            // tbHisBackup
            // 
            this.tbHisBackup.Location = new System.Drawing.Point(111, 27);
            this.tbHisBackup.Name = "tbHisBackup";
            this.tbHisBackup.Size = new System.Drawing.Size(224, 21);
            this.tbHisBackup.TabIndex = 7;
            // 
            // lTargetDir
            // 
            this.lTargetDir.AutoSize = true;
            this.lTargetDir.Location = new System.Drawing.Point(52, 59);
            this.lTargetDir.Name = "lTargetDir";
            this.lTargetDir.Size = new System.Drawing.Size(53, 12);
            this.lTargetDir.TabIndex = 1;
            this.lTargetDir.Text = "目标路径";
            // 
            // lHisBackup
            // 
            this.lHisBackup.AutoSize = true;
            this.lHisBackup.Location = new System.Drawing.Point(28, 30);
            this.lHisBackup.Name = "lHisBackup";
            this.lHisBackup.Size = new System.Drawing.Size(77, 12);
            this.lHisBackup.TabIndex = 0;
            this.lHisBackup.Text = "选择历史备份";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "| 备份恢复管理";
            // 
            // userInfoBindingSource
            // 
            this.userInfoBindingSource.DataSource = typeof(backup.client.UserInfo);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(520, 5);
            this.panel1.TabIndex = 11;
            // 
            // BackupAndRestore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(520, 173);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.gbRestore);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupAndRestore";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.gbRestore.ResumeLayout(false);
            this.gbRestore.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
