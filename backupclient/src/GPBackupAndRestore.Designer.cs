namespace backup.client
{
    partial class GPBackupAndRestore
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bGroupPolicyRestoreFile = new System.Windows.Forms.Button();
            this.bGroupPolicyBackupFile = new System.Windows.Forms.Button();
            this.bGroupPolicyRestore = new System.Windows.Forms.Button();
            this.bGroupPolicyBackup = new System.Windows.Forms.Button();
            this.tbGroupPolicyRestore = new System.Windows.Forms.TextBox();
            this.tbGroupPolicyBackup = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.bGroupPolicyRestoreFile);
            this.groupBox1.Controls.Add(this.bGroupPolicyBackupFile);
            this.groupBox1.Controls.Add(this.bGroupPolicyRestore);
            this.groupBox1.Controls.Add(this.bGroupPolicyBackup);
            this.groupBox1.Controls.Add(this.tbGroupPolicyRestore);
            this.groupBox1.Controls.Add(this.tbGroupPolicyBackup);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(35, 50);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(445, 100);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "组策略管理";
            // 
            // bGroupPolicyRestoreFile
            // 
            this.bGroupPolicyRestoreFile.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.bGroupPolicyRestoreFile.Location = new System.Drawing.Point(315, 57);
            this.bGroupPolicyRestoreFile.Name = "bGroupPolicyRestoreFile";
            this.bGroupPolicyRestoreFile.Size = new System.Drawing.Size(23, 23);
            this.bGroupPolicyRestoreFile.TabIndex = 11;
            this.bGroupPolicyRestoreFile.Text = "...";
            this.bGroupPolicyRestoreFile.UseVisualStyleBackColor = true;
            this.bGroupPolicyRestoreFile.Click += new System.EventHandler(this.bGroupPolicyRestoreFile_Click);
            // 
            // bGroupPolicyBackupFile
            // 
            this.bGroupPolicyBackupFile.Font = new System.Drawing.Font("宋体", 4F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.bGroupPolicyBackupFile.Location = new System.Drawing.Point(315, 28);
            this.bGroupPolicyBackupFile.Name = "bGroupPolicyBackupFile";
            this.bGroupPolicyBackupFile.Size = new System.Drawing.Size(23, 23);
            this.bGroupPolicyBackupFile.TabIndex = 8;
            this.bGroupPolicyBackupFile.Text = "...";
            this.bGroupPolicyBackupFile.UseVisualStyleBackColor = true;
            this.bGroupPolicyBackupFile.Click += new System.EventHandler(this.bGroupPolicyBackupFile_Click);
            // 
            // bGroupPolicyRestore
            // 
            this.bGroupPolicyRestore.Location = new System.Drawing.Point(350, 58);
            this.bGroupPolicyRestore.Name = "bGroupPolicyRestore";
            this.bGroupPolicyRestore.Size = new System.Drawing.Size(67, 23);
            this.bGroupPolicyRestore.TabIndex = 12;
            this.bGroupPolicyRestore.Text = "恢复";
            this.bGroupPolicyRestore.UseVisualStyleBackColor = true;
            this.bGroupPolicyRestore.Click += new System.EventHandler(this.bGroupPolicyRestore_Click);
            // 
            // bGroupPolicyBackup
            // 
            this.bGroupPolicyBackup.Location = new System.Drawing.Point(350, 29);
            this.bGroupPolicyBackup.Name = "bGroupPolicyBackup";
            this.bGroupPolicyBackup.Size = new System.Drawing.Size(67, 23);
            this.bGroupPolicyBackup.TabIndex = 9;
            this.bGroupPolicyBackup.Text = "备份";
            this.bGroupPolicyBackup.UseVisualStyleBackColor = true;
            this.bGroupPolicyBackup.Click += new System.EventHandler(this.bGroupPolicyBackup_Click);
            // 
            // tbGroupPolicyRestore
            // 
            this.tbGroupPolicyRestore.Location = new System.Drawing.Point(94, 58);
            this.tbGroupPolicyRestore.Name = "tbGroupPolicyRestore";
            this.tbGroupPolicyRestore.Size = new System.Drawing.Size(224, 21);
            this.tbGroupPolicyRestore.TabIndex = 10;
            // 
            // tbGroupPolicyBackup
            // 
            this.tbGroupPolicyBackup.Location = new System.Drawing.Point(94, 29);
            this.tbGroupPolicyBackup.Name = "tbGroupPolicyBackup";
            this.tbGroupPolicyBackup.Size = new System.Drawing.Size(224, 21);
            this.tbGroupPolicyBackup.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "恢复组策略";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "备份组策略";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "| 组策略备份恢复";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(509, 5);
            this.panel1.TabIndex = 52;
            // 
            // GPBackupAndRestore
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 175);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GPBackupAndRestore";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button bGroupPolicyRestoreFile;
        private System.Windows.Forms.Button bGroupPolicyBackupFile;
        private System.Windows.Forms.Button bGroupPolicyRestore;
        private System.Windows.Forms.Button bGroupPolicyBackup;
        private System.Windows.Forms.TextBox tbGroupPolicyRestore;
        private System.Windows.Forms.TextBox tbGroupPolicyBackup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
    }
}
