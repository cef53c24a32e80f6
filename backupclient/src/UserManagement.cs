/*
 * Shows the users kept in the shared ConstConfig.appConfs dictionary in a grid, and lets an admin
 * add, edit or delete them. Each user is one entry whose key is CONST_USER plus the user name, and
 * whose value is "1|" (admin) or "0|" (not admin) followed by an MD5 password hash. Every change
 * updates the grid's binding source and the dictionary together, then writes the whole dictionary
 * back through BackupUtil.writeGlobalConf. When the current user is not an admin, the form's
 * controls are disabled at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NLog;
using MetroFramework.Forms;
using backup.util;

namespace backup.client
{
    public class UserManagement : MetroForm
    {
        public UserManagement()
        {
            InitializeComponent();
            initControl();
            // The grid and binding source must be filled before the controls are disabled, so a
            // non-admin still sees the list, read-only.
            if (!ClientConfig.currentUserIsAdmin)
            {
                FormHelper.DisableControl(this);
            }
        }

        private static NLog.Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Builds one UserInfo per dictionary key that starts with CONST_USER and adds it to the
        /// binding source in dictionary order. For example, the key CONST_USER+"bob" with value
        /// "1|abc" gives UserName "bob", Password "abc" and AdminUser true.
        /// </summary>
        private void initControl()
        {
            if (ConstConfig.appConfs == null) return;
            foreach (KeyValuePair<string, string> pair in ConstConfig.appConfs)
            {
                if (pair.Key.StartsWith(ConstConfig.CONST_USER))
                {
                    UserInfo userInfo = new UserInfo();
                    userInfo.UserName = pair.Key.Substring(ConstConfig.CONST_USER.Length);
                    // Substring(2) drops the two-character "1|" or "0|" prefix, so Password holds
                    // only the stored hash.
                    userInfo.Password = pair.Value.Substring(2);
                    userInfo.AdminUser = pair.Value.StartsWith("1");
                    this.userInfoBindingSource.Add(userInfo);
                }
            }
        }

        /// <summary>
        /// Row index i is used as the binding-source index as well. This relies on the grid showing
        /// the list in binding-source order; its columns are not sortable.
        /// </summary>
        private void bDelUser_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < dgvUsersList.Rows.Count; i++)
            {
                if (dgvUsersList.Rows[i].Selected)
                {
                    ConstConfig.appConfs.Remove(ConstConfig.CONST_USER + ((UserInfo)userInfoBindingSource[i]).UserName);
                    userInfoBindingSource.RemoveAt(i);
                    // The dictionary is saved right after each removal, so the file matches the
                    // grid.
                    BackupUtil.writeGlobalConf(ConstConfig.appConfs);
                }
            }
        }

        /// <summary>
        /// For a non-admin, selecting a row turns the add, edit and delete buttons off again.
        /// </summary>
        private void dgvUsersList_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvUsersList.SelectedRows.Count > 0)
            {
                if (!ClientConfig.currentUserIsAdmin)
                {
                    bAddUser.Enabled = false;
                    bModify.Enabled = false;
                    bDelUser.Enabled = false;
                }
            }
        }

        private void bAddUser_Click(object sender, EventArgs e)
        {
            this.managerUser(null);
        }

        private void bModify_Click(object sender, EventArgs e)
        {
            if (dgvUsersList.SelectedRows.Count > 0)
            {
                this.managerUser((UserInfo)userInfoBindingSource[dgvUsersList.SelectedRows[0].Index]);
            }
            else
            {
                MessageBox.Show("请首先选择要编辑的用户！", "用户管理信息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null userInfo means add; otherwise the selected user is edited. The dialog is shown
        /// again after each failed check, and a result other than OK closes it without changes.
        /// </summary>
        private void managerUser(UserInfo userInfo)
        {
            UserForm form = null;
            if (userInfo == null)
            {
                form = new UserForm(null, false);
            }
            else
            {
                form = new UserForm(userInfo.UserName, userInfo.AdminUser);
            }
            while (true)
            {
                form.ShowDialog(this);
                if (form.DialogResult == DialogResult.OK)
                {
                    if (string.IsNullOrWhiteSpace(form.UserName))
                    {
                        MessageBox.Show("请输入登录用户名", "用户信息校验", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(form.Password))
                    {
                        MessageBox.Show("请输入登录用户密码", "用户信息校验", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    if (!form.Password.Equals(form.ConfirmPassword))
                    {
                        MessageBox.Show("两次输入的登录用户密码不一致", "用户信息校验", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    // The duplicate-name check runs only when adding. An edit keeps the existing
                    // key, so any name typed into the form is not used.
                    if (userInfo == null && ConstConfig.appConfs.ContainsKey(ConstConfig.CONST_USER + form.UserName))
                    {
                        MessageBox.Show("登录用户名已存在", "用户信息校验", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    break;
                }
                form.Close();
                form.Dispose();
                return;
            }
            if (userInfo == null)
            {
                UserInfo newUser = new UserInfo();
                newUser.UserName = form.UserName;
                newUser.Password = CryptUtil.MD5Encrypt(form.Password);
                newUser.AdminUser = form.AdminUser;
                userInfoBindingSource.Add(newUser);
                // The admin prefix and the hash are joined into the "1|hash" or "0|hash" format
                // that initControl parses.
                ConstConfig.appConfs[ConstConfig.CONST_USER + newUser.UserName] = (newUser.AdminUser ? "1|" : "0|") + newUser.Password;
                BackupUtil.writeGlobalConf(ConstConfig.appConfs);
            }
            else
            {
                bool changed = false;
                string passwordHash = CryptUtil.MD5Encrypt(form.Password);
                // The password changes only when the new hash differs from the stored one. It is
                // also left unchanged if the entry hashes the same as the fixed mask of asterisks.
                if (!userInfo.Password.Equals(passwordHash) && !passwordHash.Equals(CryptUtil.MD5Encrypt("********************")))
                {
                    userInfo.Password = passwordHash;
                    changed = true;
                }
                if (userInfo.AdminUser != form.AdminUser)
                {
                    userInfo.AdminUser = form.AdminUser;
                    changed = true;
                }
                // The config is written only if the password or the admin flag actually changed.
                if (changed)
                {
                    ConstConfig.appConfs[ConstConfig.CONST_USER + userInfo.UserName] = (userInfo.AdminUser ? "1|" : "0|") + userInfo.Password;
                    BackupUtil.writeGlobalConf(ConstConfig.appConfs);
                }
            }
            form.Close();
            form.Dispose();
        }

        /// <summary>
        /// Disposing components also disposes the binding source, which was created inside that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is bound to userInfoBindingSource and AutoGenerateColumns is off. Only the
        /// UserName and UserRole columns are visible; the four other bound columns are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            groupBox2 = new System.Windows.Forms.GroupBox();
            bModify = new System.Windows.Forms.Button();
            dgvUsersList = new System.Windows.Forms.DataGridView();
            userName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            userRole = new System.Windows.Forms.DataGridViewTextBoxColumn();
            userNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            passwordDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            adminUserDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            userRoleDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            userInfoBindingSource = new System.Windows.Forms.BindingSource(components);
            bDelUser = new System.Windows.Forms.Button();
            bAddUser = new System.Windows.Forms.Button();
            label4 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsersList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).BeginInit();
            SuspendLayout();
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(bModify);
            groupBox2.Controls.Add(dgvUsersList);
            groupBox2.Controls.Add(bDelUser);
            groupBox2.Controls.Add(bAddUser);
            groupBox2.Location = new System.Drawing.Point(23, 49);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(463, 114);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "用户设置";
            // 
            // bModify
            // 
            this.bModify.Location = new System.Drawing.Point(376, 50);
            this.bModify.Name = "bModify";
            this.bModify.Size = new System.Drawing.Size(64, 23);
            this.bModify.TabIndex = 16;
            this.bModify.Text = "编辑";
            this.bModify.UseVisualStyleBackColor = true;
            this.bModify.Click += new System.EventHandler(this.bModify_Click);
            // 
            // dgvUsersList
            // 
            this.dgvUsersList.AllowUserToAddRows = false;
            this.dgvUsersList.AutoGenerateColumns = false;
            this.dgvUsersList.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.dgvUsersList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUsersList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.userName,
            this.userRole,
            this.userNameDataGridViewTextBoxColumn,
            this.passwordDataGridViewTextBoxColumn,
            this.adminUserDataGridViewCheckBoxColumn,
            this.userRoleDataGridViewTextBoxColumn});
            this.dgvUsersList.DataSource = this.userInfoBindingSource;
            this.dgvUsersList.Location = new System.Drawing.Point(21, 20);
            this.dgvUsersList.MultiSelect = false;
            this.dgvUsersList.Name = "dgvUsersList";
            this.dgvUsersList.ReadOnly = true;
            this.dgvUsersList.RowHeadersVisible = false;
            this.dgvUsersList.RowTemplate.Height = 23;
            this.dgvUsersList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUsersList.Size = new System.Drawing.Size(334, 81);
            this.dgvUsersList.TabIndex = 3;
            this.dgvUsersList.SelectionChanged += new System.EventHandler(this.dgvUsersList_SelectionChanged);
            // 
            // userName
            // 
            this.userName.DataPropertyName = "UserName";
            this.userName.HeaderText = "用户名";
            this.userName.MinimumWidth = 150;
            this.userName.Name = "userName";
            this.userName.ReadOnly = true;
            this.userName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.userName.Width = 150;
            // 
            // userRole
            // 
            this.userRole.DataPropertyName = "UserRole";
            this.userRole.HeaderText = "角色";
            this.userRole.MinimumWidth = 150;
            this.userRole.Name = "userRole";
            this.userRole.ReadOnly = true;
            this.userRole.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.userRole.Width = 150;
            // 
            // userNameDataGridViewTextBoxColumn
            // 
            this.userNameDataGridViewTextBoxColumn.DataPropertyName = "UserName";
            this.userNameDataGridViewTextBoxColumn.HeaderText = "UserName";
            this.userNameDataGridViewTextBoxColumn.Name = "userNameDataGridViewTextBoxColumn";
            this.userNameDataGridViewTextBoxColumn.ReadOnly = true;
            this.userNameDataGridViewTextBoxColumn.Visible = false;
            // 
            // passwordDataGridViewTextBoxColumn
            // 
            this.passwordDataGridViewTextBoxColumn.DataPropertyName = "Password";
            this.passwordDataGridViewTextBoxColumn.HeaderText = "Password";
            this.passwordDataGridViewTextBoxColumn.Name = "passwordDataGridViewTextBoxColumn";
            this.passwordDataGridViewTextBoxColumn.ReadOnly = true;
            this.passwordDataGridViewTextBoxColumn.Visible = false;
            // 
            // adminUserDataGridViewCheckBoxColumn
            // 
            this.adminUserDataGridViewCheckBoxColumn.DataPropertyName = "AdminUser";
            this.adminUserDataGridViewCheckBoxColumn.HeaderText = "AdminUser";
            this.adminUserDataGridViewCheckBoxColumn.Name = "adminUserDataGridViewCheckBoxColumn";
            this.adminUserDataGridViewCheckBoxColumn.ReadOnly = true;
            this.adminUserDataGridViewCheckBoxColumn.Visible = false;
            // 
            // userRoleDataGridViewTextBoxColumn
            // 
            this.userRoleDataGridViewTextBoxColumn.DataPropertyName = "UserRole";
            this.userRoleDataGridViewTextBoxColumn.HeaderText = "UserRole";
            this.userRoleDataGridViewTextBoxColumn.Name = "userRoleDataGridViewTextBoxColumn";
            this.userRoleDataGridViewTextBoxColumn.ReadOnly = true;
            this.userRoleDataGridViewTextBoxColumn.Visible = false;
            // 
            // userInfoBindingSource
            // 
            this.userInfoBindingSource.DataSource = typeof(backup.client.UserInfo);
            // 
            // bDelUser
            // 
            this.bDelUser.Location = new System.Drawing.Point(376, 79);
            this.bDelUser.Name = "bDelUser";
            this.bDelUser.Size = new System.Drawing.Size(64, 23);
            this.bDelUser.TabIndex = 17;
            this.bDelUser.Text = "删除";
            this.bDelUser.UseVisualStyleBackColor = true;
            this.bDelUser.Click += new System.EventHandler(this.bDelUser_Click);
            // 
            // bAddUser
            // 
            this.bAddUser.Location = new System.Drawing.Point(376, 21);
            this.bAddUser.Name = "bAddUser";
            this.bAddUser.Size = new System.Drawing.Size(64, 23);
            this.bAddUser.TabIndex = 15;
            this.bAddUser.Text = "添加";
            this.bAddUser.UseVisualStyleBackColor = true;
            this.bAddUser.Click += new System.EventHandler(this.bAddUser_Click);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(15, 15);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(89, 12);
            label4.TabIndex = 11;
            label4.Text = "| 系统用户管理";
            // 
            // panel1
            // 
            panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(103)))), ((int)(((byte)(142)))));
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(515, 5);
            panel1.TabIndex = 52;
            // 
            // UserManagement
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            ClientSize = new System.Drawing.Size(515, 180);
            Controls.Add(panel1);
            Controls.Add(label4);
            Controls.Add(groupBox2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UserManagement";
            Resizable = false;
            ShowInTaskbar = false;
            groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsersList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userInfoBindingSource)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        private System.ComponentModel.IContainer components;      
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button bDelUser;
        private System.Windows.Forms.Button bAddUser;
        private System.Windows.Forms.DataGridView dgvUsersList;
        /// <summary>
        /// Holds the UserInfo rows the grid displays. Its item indices line up with grid row
        /// indices, which the delete and edit handlers rely on.
        /// </summary>
        private System.Windows.Forms.BindingSource userInfoBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn userName;
        private System.Windows.Forms.DataGridViewTextBoxColumn userRole;
        private System.Windows.Forms.DataGridViewTextBoxColumn userNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn passwordDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn adminUserDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn userRoleDataGridViewTextBoxColumn;
        private System.Windows.Forms.Button bModify;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
    }
}
