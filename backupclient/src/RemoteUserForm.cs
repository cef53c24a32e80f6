/*
 * Dialog that asks for a user name and password for one UNC path of a DirectoriesPair and tries a
 * net use connection when OK is pressed. It closes with OK only after the connection command
 * succeeds; on failure the command's output or exception message is shown and the user can try
 * again.
 */
using System;
using System.Windows.Forms;
using MetroFramework.Forms;
using backup.util;

namespace backup.client
{
    /// <summary>
    /// 网络路径（\\主机\共享）的登录用户与密码；连接成功才以 OK 关闭。
    /// </summary>
    public class RemoteUserForm : MetroForm
    {
        private String path;
        private Label lPath;
        private Label lUserName;
        private Label lPassword;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private Button bOK;
        private Button bCancel;

        /// <param name="pathType">1-源目录，2-目标目录</param>
        public RemoteUserForm(DirectoriesPair dirPair, int pathType)
        {
            InitializeComponent();
            // Only 1 selects the source directory; any other value, not just 2, selects the target
            // directory.
            this.path = pathType == 1 ? dirPair.SourceDirectory : dirPair.TargetDirectory;
            this.lPath.Text = "网络路径：" + this.path;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            string err;
            // err holds the combined standard output and error of net use, or the exception
            // message if the process could not start; the dialog closes with OK only when net use
            // exits with code 0.
            if (BackupUtil.CreateRemoteConnection(path, tbUserName.Text, tbPassword.Text, out err))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show("连接网络路径失败，" + err, "网络路径登录", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            this.lPath = new System.Windows.Forms.Label();
            this.lUserName = new System.Windows.Forms.Label();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lPath
            // 
            this.lPath.AutoSize = true;
            this.lPath.Location = new System.Drawing.Point(30, 30);
            // 
            // lUserName
            // 
            this.lUserName.AutoSize = true;
            this.lUserName.Location = new System.Drawing.Point(30, 63);
            this.lUserName.Text = "用户名";
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(30, 93);
            this.lPassword.Text = "密码";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(100, 60);
            this.tbUserName.Size = new System.Drawing.Size(200, 21);
            this.tbUserName.TabIndex = 0;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(100, 90);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(200, 21);
            this.tbPassword.TabIndex = 1;
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(144, 125);
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 2;
            this.bOK.Text = "确定";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(225, 125);
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "取消";
            // 
            // RemoteUserForm
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(340, 170);
            this.Controls.AddRange(new Control[] { this.lPath, this.lUserName, this.lPassword,
                this.tbUserName, this.tbPassword, this.bOK, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoteUserForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "网络路径登录";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
