/*
 * Dialog for adding or editing a system user. It returns the name, both password entries as typed
 * and the admin flag through read-only properties. This form does not compare the passwords; OK
 * closes it at once through the button's DialogResult.
 */
using System;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace backup.client
{
    /// <summary>
    /// 添加或编辑系统用户。编辑时两个密码框预填 20 个 *，UserManagement 将其视为密码未修改。
    /// </summary>
    public class UserForm : MetroForm
    {
        private Label lUserName;
        private Label lPassword;
        private Label lConfirmPassword;
        private TextBox tbUserName;
        private TextBox tbPassword;
        private TextBox tbConfirmPassword;
        private CheckBox cbAdminUser;
        private Button bOK;
        private Button bCancel;

        /// <summary>
        /// A null userName opens an empty, editable form for adding; any other value fills the
        /// name, locks it, and puts the placeholder into both password boxes.
        /// </summary>
        public UserForm(String userName, bool adminUser)
        {
            InitializeComponent();
            if (userName != null)
            {
                this.tbUserName.Text = userName;
                this.tbUserName.ReadOnly = true;
                this.tbPassword.Text = new String('*', 20);
                this.tbConfirmPassword.Text = new String('*', 20);
            }
            this.cbAdminUser.Checked = adminUser;
        }

        public String UserName { get { return tbUserName.Text; } }
        /// <summary>
        /// Returns the box text unchanged, so an unedited placeholder comes back as twenty
        /// asterisks.
        /// </summary>
        public String Password { get { return tbPassword.Text; } }
        public String ConfirmPassword { get { return tbConfirmPassword.Text; } }
        public bool AdminUser { get { return cbAdminUser.Checked; } }

        private void InitializeComponent()
        {
            this.lUserName = new System.Windows.Forms.Label();
            this.lPassword = new System.Windows.Forms.Label();
            this.lConfirmPassword = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbConfirmPassword = new System.Windows.Forms.TextBox();
            this.cbAdminUser = new System.Windows.Forms.CheckBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lUserName
            // 
            this.lUserName.AutoSize = true;
            this.lUserName.Location = new System.Drawing.Point(30, 33);
            this.lUserName.Text = "用户名";
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(30, 63);
            this.lPassword.Text = "密码";
            // 
            // lConfirmPassword
            // 
            this.lConfirmPassword.AutoSize = true;
            this.lConfirmPassword.Location = new System.Drawing.Point(30, 93);
            this.lConfirmPassword.Text = "确认密码";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(100, 30);
            this.tbUserName.Size = new System.Drawing.Size(180, 21);
            this.tbUserName.TabIndex = 0;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(100, 60);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(180, 21);
            this.tbPassword.TabIndex = 1;
            // 
            // tbConfirmPassword
            // 
            this.tbConfirmPassword.Location = new System.Drawing.Point(100, 90);
            this.tbConfirmPassword.PasswordChar = '*';
            this.tbConfirmPassword.Size = new System.Drawing.Size(180, 21);
            this.tbConfirmPassword.TabIndex = 2;
            // 
            // cbAdminUser
            // 
            this.cbAdminUser.AutoSize = true;
            this.cbAdminUser.Location = new System.Drawing.Point(100, 120);
            this.cbAdminUser.TabIndex = 3;
            this.cbAdminUser.Text = "管理员";
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(124, 150);
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 4;
            this.bOK.Text = "确定";
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(205, 150);
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "取消";
            // 
            // UserForm
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(320, 195);
            this.Controls.AddRange(new Control[] { this.lUserName, this.lPassword, this.lConfirmPassword,
                this.tbUserName, this.tbPassword, this.tbConfirmPassword, this.cbAdminUser, this.bOK, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "用户信息";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
