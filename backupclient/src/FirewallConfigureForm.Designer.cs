namespace backup.client {
    partial class FirewallConfigureForm {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirewallConfigureForm));
            this.label1 = new System.Windows.Forms.Label();
            this.tbPolicyPort = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbPolicyProtocol = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.bSavePolicy = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOpenFirewall = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lCommonPort = new System.Windows.Forms.Label();
            this.rbAllow = new System.Windows.Forms.RadioButton();
            this.rbDeny = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.lbPolicies = new System.Windows.Forms.ListBox();
            this.bAdd = new System.Windows.Forms.Button();
            this.bDel = new System.Windows.Forms.Button();
            this.bClean = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(40, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "端口号";
            // 
            // tbPolicyPort
            // 
            this.tbPolicyPort.Location = new System.Drawing.Point(88, 85);
            this.tbPolicyPort.Name = "tbPolicyPort";
            this.tbPolicyPort.Size = new System.Drawing.Size(252, 21);
            this.tbPolicyPort.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 135);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "访问协议";
            // 
            // cbPolicyProtocol
            // 
            this.cbPolicyProtocol.FormattingEnabled = true;
            this.cbPolicyProtocol.Items.AddRange(new object[] {
            "TCP",
            "UDP",
            "所有"});
            this.cbPolicyProtocol.Location = new System.Drawing.Point(88, 132);
            this.cbPolicyProtocol.Name = "cbPolicyProtocol";
            this.cbPolicyProtocol.Size = new System.Drawing.Size(252, 20);
            this.cbPolicyProtocol.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(86, 112);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "示例：80,443,5000-5010";
            // 
            // bSavePolicy
            // 
            this.bSavePolicy.Location = new System.Drawing.Point(276, 250);
            this.bSavePolicy.Name = "bSavePolicy";
            this.bSavePolicy.Size = new System.Drawing.Size(75, 23);
            this.bSavePolicy.TabIndex = 4;
            this.bSavePolicy.Text = "确定";
            this.bSavePolicy.UseVisualStyleBackColor = true;
            this.bSavePolicy.Click += new System.EventHandler(this.bSavePolicy_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(357, 250);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "取消";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bOpenFirewall
            // 
            this.bOpenFirewall.Location = new System.Drawing.Point(20, 250);
            this.bOpenFirewall.Name = "bOpenFirewall";
            this.bOpenFirewall.Size = new System.Drawing.Size(102, 23);
            this.bOpenFirewall.TabIndex = 10;
            this.bOpenFirewall.Text = "查看防火墙规则";
            this.bOpenFirewall.UseVisualStyleBackColor = true;
            this.bOpenFirewall.Click += new System.EventHandler(this.bOpenFirewall_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 312);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(245, 12);
            this.label7.TabIndex = 12;
            this.label7.Text = "您可以添加“允许端口”即可打开某个端口。";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 295);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(419, 12);
            this.label6.TabIndex = 11;
            this.label6.Text = "注：在您打开Windows防火墙之后操作系统会禁用除常用端口之外的其他端口，";
            // 
            // lCommonPort
            // 
            this.lCommonPort.AutoSize = true;
            this.lCommonPort.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lCommonPort.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lCommonPort.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.lCommonPort.Location = new System.Drawing.Point(274, 312);
            this.lCommonPort.Name = "lCommonPort";
            this.lCommonPort.Size = new System.Drawing.Size(101, 12);
            this.lCommonPort.TabIndex = 14;
            this.lCommonPort.Text = "查看常用端口列表";
            this.lCommonPort.Click += new System.EventHandler(this.lCommonPort_Click);
            // 
            // rbAllow
            // 
            this.rbAllow.AutoSize = true;
            this.rbAllow.Checked = true;
            this.rbAllow.Location = new System.Drawing.Point(117, 57);
            this.rbAllow.Name = "rbAllow";
            this.rbAllow.Size = new System.Drawing.Size(71, 16);
            this.rbAllow.TabIndex = 15;
            this.rbAllow.TabStop = true;
            this.rbAllow.Text = "允许端口";
            this.rbAllow.UseVisualStyleBackColor = true;
            // 
            // rbDeny
            // 
            this.rbDeny.AutoSize = true;
            this.rbDeny.Location = new System.Drawing.Point(214, 57);
            this.rbDeny.Name = "rbDeny";
            this.rbDeny.Size = new System.Drawing.Size(71, 16);
            this.rbDeny.TabIndex = 16;
            this.rbDeny.Text = "关闭端口";
            this.rbDeny.UseVisualStyleBackColor = true;
            this.rbDeny.CheckedChanged += new System.EventHandler(this.rbDeny_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(28, 59);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 17;
            this.label4.Text = "端口规则";
            // 
            // lbPolicies
            // 
            this.lbPolicies.FormattingEnabled = true;
            this.lbPolicies.ItemHeight = 12;
            this.lbPolicies.Location = new System.Drawing.Point(88, 161);
            this.lbPolicies.Name = "lbPolicies";
            this.lbPolicies.Size = new System.Drawing.Size(252, 76);
            this.lbPolicies.TabIndex = 18;
            // 
            // bAdd
            // 
            this.bAdd.Location = new System.Drawing.Point(357, 85);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(75, 23);
            this.bAdd.TabIndex = 19;
            this.bAdd.Text = "添加";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bDel
            // 
            this.bDel.Location = new System.Drawing.Point(357, 114);
            this.bDel.Name = "bDel";
            this.bDel.Size = new System.Drawing.Size(75, 23);
            this.bDel.TabIndex = 20;
            this.bDel.Text = "删除";
            this.bDel.UseVisualStyleBackColor = true;
            this.bDel.Click += new System.EventHandler(this.bDel_Click);
            // 
            // bClean
            // 
            this.bClean.Location = new System.Drawing.Point(357, 143);
            this.bClean.Name = "bClean";
            this.bClean.Size = new System.Drawing.Size(75, 23);
            this.bClean.TabIndex = 21;
            this.bClean.Text = "清空";
            this.bClean.UseVisualStyleBackColor = true;
            this.bClean.Click += new System.EventHandler(this.bClean_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(89, 12);
            this.label5.TabIndex = 22;
            this.label5.Text = "| 系统端口管理";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(71, 103, 142);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(457, 5);
            this.panel1.TabIndex = 52;
            // 
            // FirewallConfigureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(457, 350);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.bClean);
            this.Controls.Add(this.bDel);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.lbPolicies);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rbDeny);
            this.Controls.Add(this.rbAllow);
            this.Controls.Add(this.lCommonPort);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.bOpenFirewall);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bSavePolicy);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbPolicyProtocol);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbPolicyPort);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(457, 350);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(457, 350);
            this.Name = "FirewallConfigureForm";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbPolicyPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbPolicyProtocol;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button bSavePolicy;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOpenFirewall;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lCommonPort;
        private System.Windows.Forms.RadioButton rbAllow;
        private System.Windows.Forms.RadioButton rbDeny;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListBox lbPolicies;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Button bDel;
        private System.Windows.Forms.Button bClean;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel1;
    }
}
