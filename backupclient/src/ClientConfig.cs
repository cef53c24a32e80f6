/*
 * Holds the backup client's process-wide settings as public static fields: the version read from
 * the executing assembly, the window title, menu and help visibility switches, the firewall rule
 * name, connection credentials, and names for the transfer server and configuration entries. Every
 * field except the device-change constant is mutable, so any form may read or overwrite it at any
 * time. InitConfig must run before lnkName is read, because that field stays null until then.
 */
using System;
using System.Drawing;
using System.Reflection;
using backup.util;

namespace backup.client {
    class ClientConfig {
      
        /// <summary>
        /// 客户端版本
        /// </summary>
        public static String BACKUP_UTIL_VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// 应用程序标题和名称
        /// </summary>
        public static String BACKUP_FORM_TITLE = "| 大势至服务器文件备份系统";
        /// <summary>
        /// 应用程序快捷方式
        /// </summary>
        public static String lnkName = null;//快捷启动程序目标路径
        /// <summary>
        /// currentUser and currentUserIsAdmin start as null and false, and nothing in this class
        /// assigns them, so readers must cope with those defaults.
        /// </summary>
        public static String currentUser = null;
        public static Boolean currentUserIsAdmin = false;

        /// <summary>
        /// 授权信息显示
        /// </summary>
        public static Boolean VISIBLE_OFFICIAL_SITE = true;
        public static Boolean VISIBLE_ABOUT = true;
        public static Boolean VISIBLE_NEW_VERSION = true;
        public static Boolean VISIBLE_MANUAL = true;
        public static Boolean VISIBLE_CONTACT_US = true;
        public static Boolean VISIBLE_HOW_TO_BUY = true;
        public static Boolean VISIBLE_SEPARATOR = true;
        /// <summary>
        /// 帮助按钮的可见性
        /// </summary>
        public static Boolean ENABLE_HELP = true;

        /// <summary>
        /// 防火墙规则名称
        /// </summary>
        public static String FIREWALL_POLICY_NAME = "WELLELOR Enabled Port";
        /// <summary>
        /// 537 is 0x0219, the message number Windows sends as WM_DEVICECHANGE when a device such as
        /// a disk is added or removed.
        /// </summary>
        public const int WM_DEVICECHANGE = 537;//磁盘设备监听常量
        public static String FTP_USERNAME = "admin";
        public static String FTP_PASSWORD = "<FTP_PASSWORD>";

        /// <summary>
        /// 传输服务器路径
        /// </summary>
        public static String TRANSFER_SERVER_PROGRAM_PATH = "TransferServer";
        
        /// <summary>
        /// 数据表格边框颜色
        /// </summary>
        public static Color COLOR_DATAGRID_BORDER = Color.Gray;

        /// <summary>
        /// 备份客户端配置文件前缀
        /// </summary>
        public static String BACKUP_CONFIG = "BackupConfig";

        /// <summary>
        /// 备份客户端配置文件备份类型
        /// </summary>
        public static String BACKUP_TYPE = "BackupType";

        /// <summary>
        /// 备份客户端观察者服务
        /// </summary>
        public static String WATCHER_SERVICE = "WatcherService";
        public static void InitConfig() {
            // Joins ConstConfig.BasePath with the shortcut file name through
            // BackupUtil.PathCombine; this is the only assignment of lnkName in the class.
            lnkName = BackupUtil.PathCombine(ConstConfig.BasePath, @"\Dszbackup.lnk");
        }

    }
}
