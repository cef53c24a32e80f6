/*
 * Dialog that edits the login user and password of one ShareFolderInfo in a caller's list. On OK
 * it writes them back to that same object and sets RemoteUri to \\address\share name; Cancel
 * leaves the object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace backup.client
{
    /// <summary>
    /// 设置共享目录在目标服务器上的登录用户与密码，目标路径为 \\目标地址\共享名。
    /// </summary>
    public class TransferUserForm : MetroForm
    {
        private ShareFolderInfo info;
        private String targetAddress;
        private Label lUserName;
        private Label lPassword;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private Button bOK;
        private Button bCancel;

        public TransferUserForm(List<ShareFolderInfo> list, int index, String targetAddress)
        {
            InitializeComponent();
            // The element itself is kept, so changes made on OK appear directly in the caller's
            // list; an index outside the list throws here.
            this.info = list[index];
            this.targetAddress = targetAddress;
            this.Text += " - " + info.SFName;
            this.tbUserName.Text = info.LoginUserName;
            this.tbPassword.Text = info.LoginPassword;
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            info.LoginUserName = tbUserName.Text;
            info.LoginPassword = tbPassword.Text;
            // With targetAddress "host" and SFName "docs" this gives \\host\docs; the address is
            // used exactly as passed.
            info.RemoteUri = @"\\" + targetAddress + @"\" + info.SFName;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lUserName = new System.Windows.Forms.Label();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lUserName
            // 
            this.lUserName.AutoSize = true;
            this.lUserName.Location = new System.Drawing.Point(30, 33);
            this.lUserName.Text = "登录用户名";
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(30, 63);
            this.lPassword.Text = "登录密码";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(110, 30);
            this.tbUserName.Size = new System.Drawing.Size(180, 21);
            this.tbUserName.TabIndex = 0;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(110, 60);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(180, 21);
            this.tbPassword.TabIndex = 1;
            // 
            // bOK
            // 
            this.bOK.Location = new System.Drawing.Point(134, 95);
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 2;
            this.bOK.Text = "确定";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(215, 95);
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "取消";
            // 
            // TransferUserForm
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(330, 140);
            this.Controls.AddRange(new Control[] { this.lUserName, this.lPassword, this.tbUserName, this.tbPassword, this.bOK, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransferUserForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "远程登录用户";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
