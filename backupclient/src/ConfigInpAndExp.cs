/*
 * Exports the backup plan configuration file to a chosen path, or replaces it with a chosen file.
 * The browse buttons only fill the path text boxes, and only after ClientUtil.confirmRemoteUser
 * accepts the picked path. The Export and Import buttons read those boxes, confirm them through
 * ClientUtil.remoteFolderConfirm and then work on ConstConfig.confFile. A successful import first
 * removes all loaded plans through ClientUtil.removeBackupConfig, then writes the new file and
 * closes the dialog with DialogResult.OK. An empty path box shows an error message instead.
 */
using backup.util;
using NLog;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace backup.client
{
    /// <summary>
    /// Dialog that exports the backup plan configuration file to a chosen file, or replaces it with
    /// an imported one.
    /// </summary>
    public class ConfigInpAndExp : MetroFramework.Forms.MetroForm
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Container for designer-created components such as the binding source, released in
        /// Dispose.
        /// </summary>
        private IContainer components = null;

        private GroupBox gbBackupConfig;
        private Label lImportFile;
        private Label lExportFile;
        private Button bImport;
        private Button bExport;
        private TextBox tbImportFile;
        private TextBox tbExportFile;
        private Button bImportFile;
        private Button bExportFile;
        private BindingSource userInfoBindingSource;
        private Label label4;
        private Panel panel1;

        public ConfigInpAndExp()
        {
            this.InitializeComponent();
            // Non-administrators can still open the dialog, but every control is disabled.
            if (!ClientConfig.currentUserIsAdmin)
            {
                FormHelper.DisableControl(this);
            }
        }

        private void bExportFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog();
            // Suggested file name; with FilterIndex 1 the .txt filter is preselected, and the
            // all-files filter is second.
            save.FileName = "Ixvinex.txt";
            save.Title = "选择导出到文件";
            save.Filter = "策略文件（*.txt）|*.txt|所有文件（*.*）|*.*";
            save.FilterIndex = 1;
            // With RestoreDirectory set, the dialog puts the process's current directory back when
            // it closes, so browsing here does not move it.
            save.RestoreDirectory = true;
            if (save.ShowDialog(this) == DialogResult.OK)
            {
                // If the remote-user check on the chosen path is declined, the text box keeps its
                // previous value.
                if (!ClientUtil.confirmRemoteUser(save.FileName))
                {
                    return;
                }
                this.tbExportFile.Text = save.FileName;
            }
        }

        /// <summary>
        /// Only records the chosen file; nothing is imported until bImport_Click runs.
        /// </summary>
        private void bImportFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Title = "选择备份配置文件";
            if (openFile.ShowDialog(this) == DialogResult.OK)
            {
                if (!ClientUtil.confirmRemoteUser(openFile.FileName))
                {
                    return;
                }
                this.tbImportFile.Text = openFile.FileName;
            }
        }

        /// <summary>
        /// Copies ConstConfig.confFile byte for byte to the path in the export box. Nothing is
        /// written if the path is blank or the confirmation is declined.
        /// </summary>
        private void bExport_Click(object sender, EventArgs e)
        {
            string exportFile = this.tbExportFile.Text;
            if (!string.IsNullOrWhiteSpace(exportFile))
            {
                // Only the target side is filled, matching mode 2 in the confirm call below.
                DirectoriesPair dirPair = new DirectoriesPair(null, exportFile);
                if (ClientUtil.remoteFolderConfirm(dirPair, DirectoriesPair.DirType.SAVE, this))
                {
                    // Overwrites an existing export file without asking; the save dialog is the
                    // only prompt.
                    System.IO.File.Copy(ConstConfig.confFile, exportFile, true);
                    MessageBox.Show("导出备份配置信息成功", "导出配置信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show("请首先选择导出信息的保存文件", "导出配置信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces the plan configuration with the chosen file. A blank path, a declined
        /// confirmation or an unreadable file leaves both the plans and ConstConfig.confFile
        /// untouched.
        /// </summary>
        private void bImport_Click(object sender, EventArgs e)
        {
            string importFile = this.tbImportFile.Text;
            if (!string.IsNullOrWhiteSpace(importFile))
            {
                // Only the source side is filled, matching mode 1 in the confirm call below.
                DirectoriesPair dirPair = new DirectoriesPair(importFile, null);
                if (ClientUtil.remoteFolderConfirm(dirPair, 1, this))
                {
                    // The import file is read first: one that cannot be read leaves the plans as
                    // they are. Then every loaded plan is removed, by indexes 0 to Count-1, before
                    // the file is replaced, so the imported plans are the only ones left.
                    byte[] imported;
                    try
                    {
                        imported = File.ReadAllBytes(importFile);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("导入备份配置信息失败，" + ex.Message, "导入配置信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // With 3 plans loaded this passes [0, 1, 2]; with none loaded it passes an
                    // empty list.
                    ClientUtil.removeBackupConfig(Enumerable.Range(0, ConstConfig.allConfs.Count).ToList());
                    // Writes the bytes that were already read, so this step does not depend on the
                    // import file still being readable after the plans were removed.
                    File.WriteAllBytes(ConstConfig.confFile, imported);
                    // DialogResult OK closes the modal dialog and tells the caller that the
                    // configuration changed.
                    DialogResult = DialogResult.OK;
                }
            }
            else
            {
                MessageBox.Show("请首先选择导入信息的源文件", "导入配置信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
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
        /// Builds the layout and wires the four button handlers; the dialog has no StartPosition
        /// set here, unlike the restore dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbBackupConfig = new System.Windows.Forms.GroupBox();
            this.bImportFile = new System.Windows.Forms.Button();
            this.bExportFile = new System.Windows.Forms.Button();
            this.bImport = new System.Windows.Forms.Button();
            this.bExport = new System.Windows.Forms.Button();
            this.tbImportFile = new System.Windows.Forms.TextBox();
            this.tbExportFile = new System.Windows.Forms.TextBox();
            this.lImportFile = new System.Windows.Forms.Label();
            this.lExportFile = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.userInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gbBackupConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // gbBackupConfig
            // 
            this.gbBackupConfig.Controls.Add(this.bImportFile);
            this.gbBackupConfig.Controls.Add(this.bExportFile);
            this.gbBackupConfig.Controls.Add(this.bImport);
            this.gbBackupConfig.Controls.Add(this.bExport);
            this.gbBackupConfig.Controls.Add(this.tbImportFile);
            this.gbBackupConfig.Controls.Add(this.tbExportFile);
            this.gbBackupConfig.Controls.Add(this.lImportFile);
            this.gbBackupConfig.Controls.Add(this.lExportFile);
            this.gbBackupConfig.Location = new System.Drawing.Point(23, 48);
            this.gbBackupConfig.Name = "gbBackupConfig";
            this.gbBackupConfig.Size = new System.Drawing.Size(455, 100);
            this.gbBackupConfig.TabIndex = 1;
            this.gbBackupConfig.TabStop = false;
            this.gbBackupConfig.Text = "备份计划";
            // 
            // bImportFile
            // 
            this.bImportFile.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.bImportFile.Location = new System.Drawing.Point(324, 55);
            this.bImportFile.Name = "bImportFile";
            this.bImportFile.Size = new System.Drawing.Size(23, 23);
            this.bImportFile.TabIndex = 5;
            this.bImportFile.Text = "...";
            this.bImportFile.UseVisualStyleBackColor = true;
            this.bImportFile.Click += new System.EventHandler(this.bImportFile_Click);
            // 
            // bExportFile
            // 
            this.bExportFile.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold);
            this.bExportFile.Location = new System.Drawing.Point(324, 26);
            this.bExportFile.Margin = new System.Windows.Forms.Padding(0);
            this.bExportFile.Name = "bExportFile";
            this.bExportFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bExportFile.Size = new System.Drawing.Size(23, 23);
            this.bExportFile.TabIndex = 2;
            this.bExportFile.Text = "...";
            this.bExportFile.UseVisualStyleBackColor = true;
            this.bExportFile.Click += new System.EventHandler(this.bExportFile_Click);
            // 
            // bImport
            // 
            this.bImport.Location = new System.Drawing.Point(360, 56);
            this.bImport.Name = "bImport";
            this.bImport.Size = new System.Drawing.Size(67, 23);
            this.bImport.TabIndex = 6;
            this.bImport.Text = "导入";
            this.bImport.UseVisualStyleBackColor = true;
            this.bImport.Click += new System.EventHandler(this.bImport_Click);
            // 
            // bExport
            // 
            this.bExport.Location = new System.Drawing.Point(360, 27);
            this.bExport.Name = "bExport";
            this.bExport.Size = new System.Drawing.Size(67, 23);
            this.bExport.TabIndex = 3;
            this.bExport.Text = "导出";
            this.bExport.UseVisualStyleBackColor = true;
            this.bExport.Click += new System.EventHandler(this.bExport_Click);
            // 
            // tbImportFile
            // 
            this.tbImportFile.Location = new System.Drawing.Point(103, 56);
            this.tbImportFile.Name = "tbImportFile";
            this.tbImportFile.Size = new System.Drawing.Size(224, 21);
            this.tbImportFile.TabIndex = 4;
            // 
            // tbExportFile
            // 
            this.tbExportFile.Location = new System.Drawing.Point(103, 27);
            this.tbExportFile.Name = "tbExportFile";
            this.tbExportFile.Size = new System.Drawing.Size(224, 21);
            this.tbExportFile.TabIndex = 1;
            // 
            // lImportFile
            // 
            this.lImportFile.AutoSize = true;
            this.lImportFile.Location = new System.Drawing.Point(20, 59);
            this.lImportFile.Name = "lImportFile";
            this.lImportFile.Size = new System.Drawing.Size(77, 12);
            this.lImportFile.TabIndex = 1;
            this.lImportFile.Text = "导入备份计划";
            // 
            // lExportFile
            // 
            this.lExportFile.AutoSize = true;
            this.lExportFile.Location = new System.Drawing.Point(20, 30);
            this.lExportFile.Name = "lExportFile";
            this.lExportFile.Size = new System.Drawing.Size(77, 12);
            this.lExportFile.TabIndex = 0;
            this.lExportFile.Text = "导出备份计划";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 12);
            this.label4.TabIndex = 12;
            this.label4.Text = "| 备份计划管理";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(507, 5);
            this.panel1.TabIndex = 52;
            // 
            // userInfoBindingSource
            // 
            this.userInfoBindingSource.DataSource = typeof(backup.client.UserInfo);
            // 
            // ConfigInpAndExp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(507, 171);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.gbBackupConfig);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigInpAndExp";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.gbBackupConfig.ResumeLayout(false);
            this.gbBackupConfig.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
