/*
 * Checks a user name and password against the user entries in ConstConfig.appConfs. On success it
 * records the user and the admin flag in ClientConfig and closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using MetroFramework.Forms;
using backup.util;

namespace backup.client
{
    /// <summary>
    /// 登录：用户名与密码的 MD5 须与全局配置中的用户一致。
    /// </summary>
    public class LoginForm : MetroForm
    {
        private Label lUserName;
        private Label lPassword;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private Button bLogin;
        private Button bCancel;

        public LoginForm()
        {
            InitializeComponent();
        }

        private void bLogin_Click(object sender, EventArgs e)
        {
            string value;
            // The entry is looked up by CONST_USER plus the name. Its first two characters are
            // skipped before comparing with the password's MD5, and a leading 1 marks an admin.
            if (ConstConfig.appConfs.TryGetValue(ConstConfig.CONST_USER + tbUserName.Text, out value)
                && value.Substring(2).Equals(CryptUtil.MD5Encrypt(tbPassword.Text)))
            {
                ClientConfig.currentUser = tbUserName.Text;
                ClientConfig.currentUserIsAdmin = value.StartsWith("1");
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show("用户名或密码错误，请重新输入", "登录提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            tbPassword.Clear();
            tbPassword.Focus();
        }

        private void InitializeComponent()
        {
            this.lUserName = new System.Windows.Forms.Label();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.bLogin = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lUserName
            // 
            this.lUserName.AutoSize = true;
            this.lUserName.Location = new System.Drawing.Point(40, 43);
            this.lUserName.Text = "用户名";
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(40, 73);
            this.lPassword.Text = "密码";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(100, 40);
            this.tbUserName.Size = new System.Drawing.Size(180, 21);
            this.tbUserName.TabIndex = 0;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(100, 70);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(180, 21);
            this.tbPassword.TabIndex = 1;
            // 
            // bLogin
            // 
            this.bLogin.Location = new System.Drawing.Point(124, 110);
            this.bLogin.Size = new System.Drawing.Size(75, 23);
            this.bLogin.TabIndex = 2;
            this.bLogin.Text = "登录";
            this.bLogin.Click += new System.EventHandler(this.bLogin_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(205, 110);
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "取消";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.bLogin;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(330, 160);
            this.Controls.AddRange(new Control[] { this.lUserName, this.lPassword, this.tbUserName, this.tbPassword, this.bLogin, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户登录";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
