/*
 * Registers the service with Windows at install time, found through RunInstaller(true): it is
 * installed as "backupService" under the LocalSystem account with no user name or password and
 * starts automatically.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace backup.service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller backupServiceProcessInstaller;
        private ServiceInstaller backupServiceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.backupServiceProcessInstaller = new ServiceProcessInstaller();
            this.backupServiceInstaller = new ServiceInstaller();
            this.backupServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.backupServiceProcessInstaller.Password = null;
            this.backupServiceProcessInstaller.Username = null;
            this.backupServiceInstaller.Description = "示例服务器文件备份服务";
            this.backupServiceInstaller.DisplayName = "WELLELOR Backup Service";
            this.backupServiceInstaller.ServiceName = "backupService";
            this.backupServiceInstaller.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new Installer[] {
                this.backupServiceProcessInstaller,
                this.backupServiceInstaller});
        }
    }
}
