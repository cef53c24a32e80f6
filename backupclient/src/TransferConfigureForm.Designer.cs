namespace backup.client
{
    partial class TransferConfigureForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.tbTargetPort = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgvShareFolders = new System.Windows.Forms.DataGridView();
            this.bExportShareFolders = new System.Windows.Forms.Button();
            this.bRestoreShareFolders = new System.Windows.Forms.Button();
            this.bExportUsersAndUpload = new System.Windows.Forms.Button();
            this.bRestoreUsers = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbTargetAddress = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.bLoginRemote = new System.Windows.Forms.Button();
            this.bUploadSharedContent = new System.Windows.Forms.Button();
            this.dgvLoginUser = new System.Windows.Forms.DataGridView();
            this.label4 = new System.Windows.Forms.Label();
            this.l_openExplorer = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.shareFolderInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.sFNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sFPathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sFTargetPathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvShareFolders)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLoginUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shareFolderInfoBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "目标服务器端口";
            // 
            // tbTargetPort
            // 
            this.tbTargetPort.Location = new System.Drawing.Point(114, 59);
            this.tbTargetPort.Name = "tbTargetPort";
            this.tbTargetPort.Size = new System.Drawing.Size(478, 21);
            this.tbTargetPort.TabIndex = 2;
            this.tbTargetPort.Text = "3021";
            this.tbTargetPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPort_KeyPress);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dgvShareFolders);
            this.groupBox1.Controls.Add(this.bExportShareFolders);
            this.groupBox1.Controls.Add(this.bRestoreShareFolders);
            this.groupBox1.Location = new System.Drawing.Point(23, 282);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(612, 158);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "步骤三：共享文件系统导出并上传";
            // 
            // dgvShareFolders
            // 
            this.dgvShareFolders.AllowUserToAddRows = false;
            this.dgvShareFolders.AutoGenerateColumns = false;
            this.dgvShareFolders.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dgvShareFolders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvShareFolders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sFNameDataGridViewTextBoxColumn,
            this.sFPathDataGridViewTextBoxColumn,
            this.sFTargetPathDataGridViewTextBoxColumn});
            this.dgvShareFolders.DataSource = this.shareFolderInfoBindingSource;
            this.dgvShareFolders.EnableHeadersVisualStyles = false;
            this.dgvShareFolders.Location = new System.Drawing.Point(12, 20);
            this.dgvShareFolders.MultiSelect = false;
            this.dgvShareFolders.Name = "dgvShareFolders";
            this.dgvShareFolders.RowHeadersVisible = false;
            this.dgvShareFolders.RowTemplate.Height = 23;
            this.dgvShareFolders.Size = new System.Drawing.Size(580, 97);
            this.dgvShareFolders.TabIndex = 2;
            this.dgvShareFolders.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvShareFolders_CellMouseEnter);
            // 
            // bExportShareFolders
            // 
            this.bExportShareFolders.Location = new System.Drawing.Point(466, 123);
            this.bExportShareFolders.Name = "bExportShareFolders";
            this.bExportShareFolders.Size = new System.Drawing.Size(126, 23);
            this.bExportShareFolders.TabIndex = 4;
            this.bExportShareFolders.Text = "导出并上传共享目录";
            this.bExportShareFolders.UseVisualStyleBackColor = true;
            this.bExportShareFolders.Click += new System.EventHandler(this.bExportShareFolders_Click);
            // 
            // bRestoreShareFolders
            // 
            this.bRestoreShareFolders.Location = new System.Drawing.Point(334, 123);
            this.bRestoreShareFolders.Name = "bRestoreShareFolders";
            this.bRestoreShareFolders.Size = new System.Drawing.Size(126, 23);
            this.bRestoreShareFolders.TabIndex = 5;
            this.bRestoreShareFolders.Text = "导入共享目录";
            this.bRestoreShareFolders.UseVisualStyleBackColor = true;
            this.bRestoreShareFolders.Click += new System.EventHandler(this.bRestoreShareFolders_Click);
            // 
            // bExportUsersAndUpload
            // 
            this.bExportUsersAndUpload.Location = new System.Drawing.Point(421, 20);
            this.bExportUsersAndUpload.Name = "bExportUsersAndUpload";
            this.bExportUsersAndUpload.Size = new System.Drawing.Size(171, 23);
            this.bExportUsersAndUpload.TabIndex = 3;
            this.bExportUsersAndUpload.Text = "导出系统用户与组并上传";
            this.bExportUsersAndUpload.UseVisualStyleBackColor = true;
            this.bExportUsersAndUpload.Click += new System.EventHandler(this.bExportUsersAndUpload_Click);
            // 
            // bRestoreUsers
            // 
            this.bRestoreUsers.Location = new System.Drawing.Point(244, 20);
            this.bRestoreUsers.Name = "bRestoreUsers";
            this.bRestoreUsers.Size = new System.Drawing.Size(171, 23);
            this.bRestoreUsers.TabIndex = 4;
            this.bRestoreUsers.Text = "导入系统用户与组";
            this.bRestoreUsers.UseVisualStyleBackColor = true;
            this.bRestoreUsers.Click += new System.EventHandler(this.bRestoreUsers_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbTargetAddress);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.tbTargetPort);
            this.groupBox2.Location = new System.Drawing.Point(23, 64);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(612, 94);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "步骤一：设置目标服务器";
            // 
            // tbTargetAddress
            // 
            this.tbTargetAddress.Location = new System.Drawing.Point(114, 30);
            this.tbTargetAddress.Name = "tbTargetAddress";
            this.tbTargetAddress.Size = new System.Drawing.Size(478, 21);
            this.tbTargetAddress.TabIndex = 1;
            this.tbTargetAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAddress_KeyPress);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "目标服务器地址";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.richTextBox2);
            this.groupBox6.Controls.Add(this.bExportUsersAndUpload);
            this.groupBox6.Controls.Add(this.bRestoreUsers);
            this.groupBox6.Location = new System.Drawing.Point(23, 174);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(612, 93);
            this.groupBox6.TabIndex = 10;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "步骤二：系统用户导出并上传";
            // 
            // richTextBox2
            // 
            this.richTextBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox2.Location = new System.Drawing.Point(13, 55);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.Size = new System.Drawing.Size(579, 32);
            this.richTextBox2.TabIndex = 2;
            this.richTextBox2.Text = "注：该功能仅导出用户以及组，无法导出用户密码，如果可以使用系统用户导出工具，建议使用系统用户导出工具";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.bLoginRemote);
            this.groupBox5.Controls.Add(this.bUploadSharedContent);
            this.groupBox5.Controls.Add(this.dgvLoginUser);
            this.groupBox5.Location = new System.Drawing.Point(23, 453);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(612, 160);
            this.groupBox5.TabIndex = 5;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "步骤四：共享文件迁移";
            // 
            // bLoginRemote
            // 
            this.bLoginRemote.Location = new System.Drawing.Point(337, 125);
            this.bLoginRemote.Name = "bLoginRemote";
            this.bLoginRemote.Size = new System.Drawing.Size(120, 23);
            this.bLoginRemote.TabIndex = 5;
            this.bLoginRemote.Text = "设置远程登录用户";
            this.bLoginRemote.UseVisualStyleBackColor = true;
            this.bLoginRemote.Click += new System.EventHandler(this.bLoginRemote_Click);
            // 
            // bUploadSharedContent
            // 
            this.bUploadSharedContent.Location = new System.Drawing.Point(472, 125);
            this.bUploadSharedContent.Name = "bUploadSharedContent";
            this.bUploadSharedContent.Size = new System.Drawing.Size(120, 23);
            this.bUploadSharedContent.TabIndex = 6;
            this.bUploadSharedContent.Text = "上传共享目录文件";
            this.bUploadSharedContent.UseVisualStyleBackColor = true;
            this.bUploadSharedContent.Click += new System.EventHandler(this.bUploadSharedContent_Click);
            // 
            // dgvLoginUser
            // 
            this.dgvLoginUser.AllowUserToAddRows = false;
            this.dgvLoginUser.AutoGenerateColumns = false;
            this.dgvLoginUser.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dgvLoginUser.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvLoginUser.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3});
            this.dgvLoginUser.DataSource = this.shareFolderInfoBindingSource;
            this.dgvLoginUser.EnableHeadersVisualStyles = false;
            this.dgvLoginUser.Location = new System.Drawing.Point(6, 20);
            this.dgvLoginUser.MultiSelect = false;
            this.dgvLoginUser.Name = "dgvLoginUser";
            this.dgvLoginUser.RowHeadersVisible = false;
            this.dgvLoginUser.RowTemplate.Height = 23;
            this.dgvLoginUser.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvLoginUser.Size = new System.Drawing.Size(586, 97);
            this.dgvLoginUser.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 12);
            this.label4.TabIndex = 42;
            this.label4.Text = "| 共享文件迁移";
            // 
            // l_openExplorer
            // 
            this.l_openExplorer.AutoSize = true;
            this.l_openExplorer.Cursor = System.Windows.Forms.Cursors.Hand;
            this.l_openExplorer.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.l_openExplorer.ForeColor = System.Drawing.SystemColors.Highlight;
            this.l_openExplorer.Location = new System.Drawing.Point(430, 624);
            this.l_openExplorer.Name = "l_openExplorer";
            this.l_openExplorer.Size = new System.Drawing.Size(29, 12);
            this.l_openExplorer.TabIndex = 7;
            this.l_openExplorer.Text = "打开";
            this.l_openExplorer.Click += new System.EventHandler(this.l_openExplorer_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(658, 5);
            this.panel1.TabIndex = 52;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(23, 622);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(612, 42);
            this.richTextBox1.TabIndex = 53;
            this.richTextBox1.Text = "注：在执行如上迁移步骤前，需要在目标服务器运行迁移服务端程序，点击“打开”资源管理器，并将其中的程序拷贝到目标服务器并安装运行。";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "SFName";
            this.dataGridViewTextBoxColumn1.HeaderText = "共享文件夹名称";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 120;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "LoginUserName";
            this.dataGridViewTextBoxColumn2.HeaderText = "登录用户名";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 200;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "LoginPassword";
            this.dataGridViewTextBoxColumn3.HeaderText = "登录密码";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn3.Width = 200;
            // 
            // shareFolderInfoBindingSource
            // 
            this.shareFolderInfoBindingSource.DataSource = typeof(backup.client.ShareFolderInfo);
            // 
            // sFNameDataGridViewTextBoxColumn
            // 
            this.sFNameDataGridViewTextBoxColumn.DataPropertyName = "SFName";
            this.sFNameDataGridViewTextBoxColumn.HeaderText = "共享文件夹名称";
            this.sFNameDataGridViewTextBoxColumn.Name = "sFNameDataGridViewTextBoxColumn";
            this.sFNameDataGridViewTextBoxColumn.ReadOnly = true;
            this.sFNameDataGridViewTextBoxColumn.Width = 120;
            // 
            // sFPathDataGridViewTextBoxColumn
            // 
            this.sFPathDataGridViewTextBoxColumn.DataPropertyName = "SFPath";
            this.sFPathDataGridViewTextBoxColumn.HeaderText = "共享文件夹目录";
            this.sFPathDataGridViewTextBoxColumn.Name = "sFPathDataGridViewTextBoxColumn";
            this.sFPathDataGridViewTextBoxColumn.ReadOnly = true;
            this.sFPathDataGridViewTextBoxColumn.Width = 225;
            // 
            // sFTargetPathDataGridViewTextBoxColumn
            // 
            this.sFTargetPathDataGridViewTextBoxColumn.DataPropertyName = "SFTargetPath";
            this.sFTargetPathDataGridViewTextBoxColumn.HeaderText = "目标目录";
            this.sFTargetPathDataGridViewTextBoxColumn.Name = "sFTargetPathDataGridViewTextBoxColumn";
            this.sFTargetPathDataGridViewTextBoxColumn.Width = 225;
            // 
            // TransferConfigureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(658, 671);
            this.Controls.Add(this.l_openExplorer);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransferConfigureForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TransferConfigureForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvShareFolders)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLoginUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shareFolderInfoBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbTargetPort;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button bExportUsersAndUpload;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button bExportShareFolders;
        private System.Windows.Forms.Button bRestoreShareFolders;
        private System.Windows.Forms.Button bRestoreUsers;
        private System.Windows.Forms.TextBox tbTargetAddress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridView dgvShareFolders;
        private System.Windows.Forms.BindingSource shareFolderInfoBindingSource;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button bLoginRemote;
        private System.Windows.Forms.Button bUploadSharedContent;
        private System.Windows.Forms.DataGridView dgvLoginUser;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label l_openExplorer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RichTextBox richTextBox2;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.DataGridViewTextBoxColumn sFNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sFPathDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sFTargetPathDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
    }
}
