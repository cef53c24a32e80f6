/*
 * Dialog that collects a new user's initial password twice and closes with OK only when both
 * entries match and are not empty; the caller then reads Password.
 */
using System;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace backup.client
{
    /// <summary>
    /// 为导入的新用户设置初始密码（输入两次，一致且不为空才确定）。
    /// </summary>
    public class NewPasswordForm : MetroForm
    {
        private Label lPassword;
        private Label lConfirmPassword;
        private TextBox tbPassword;
        private TextBox tbConfirmPassword;
        private Button bOK;
        private Button bCancel;

        public NewPasswordForm()
        {
            InitializeComponent();
        }

        public String Password { get { return tbPassword.Text; } }

        private void bOK_Click(object sender, EventArgs e)
        {
            // An empty first box, or any difference between the two boxes (ordinal, case-sensitive
            // Equals), shows an error and returns without setting DialogResult, so the dialog
            // stays open for another try.
            if (string.IsNullOrEmpty(tbPassword.Text) || !tbPassword.Text.Equals(tbConfirmPassword.Text))
            {
                MessageBox.Show("密码不能为空，且两次输入的密码必须一致", "新用户密码", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lPassword = new System.Windows.Forms.Label();
            this.lConfirmPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbConfirmPassword = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(30, 33);
            this.lPassword.Text = "新用户密码";
            // 
            // lConfirmPassword
            // 
            this.lConfirmPassword.AutoSize = true;
            this.lConfirmPassword.Location = new System.Drawing.Point(30, 63);
            this.lConfirmPassword.Text = "确认密码";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(110, 30);
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(180, 21);
            this.tbPassword.TabIndex = 0;
            // 
            // tbConfirmPassword
            // 
            this.tbConfirmPassword.Location = new System.Drawing.Point(110, 60);
            this.tbConfirmPassword.PasswordChar = '*';
            this.tbConfirmPassword.Size = new System.Drawing.Size(180, 21);
            this.tbConfirmPassword.TabIndex = 1;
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
            // NewPasswordForm
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(330, 140);
            this.Controls.AddRange(new Control[] { this.lPassword, this.lConfirmPassword, this.tbPassword, this.tbConfirmPassword, this.bOK, this.bCancel });
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewPasswordForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "设置新用户密码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
