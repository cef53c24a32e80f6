/*
 * Wraps the shared backup routines so that every full backup, incremental backup and cleanup run
 * also leaves an operation log entry. Each wrapper calls the matching BackupUtil method and turns
 * its outcome into a description. That description goes to writeOprLogs with
 * ClientConfig.currentUser as the operator. writeOprLogs records the entry locally first and then
 * posts it to the server as JSON.
 */
using backup.util;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;


namespace backup.client.backupexec
{
    public  class ClientBackupUtil
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 执行全量备份方法
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public static bool execFullBackup(Config conf)
        {
            String oprType = "全量备份";
            String oprDesc = null;
            // The result is returned unchanged. Success or failure only selects the description
            // prefix, and the backup directories of conf are joined with commas into it.
            Boolean result = backup.util.BackupUtil.execFullBackup(conf);
            if (result)
            {
                oprDesc = "成功执行备份计划：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            else
            {
                oprDesc = "执行备份计划失败：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
          
            writeOprLogs(ClientConfig.currentUser, oprType, oprDesc);

            return result;
        }

        //增量备份
        public static bool execIncBackup(Config conf, Dictionary<String, List<String>> changedFiles)
        {
            String oprType = "增量备份";
            String oprDesc = null;
            // Same flow as execFullBackup, with the changed-file map handed straight to
            // BackupUtil; a log entry is written on failure too.
            Boolean result = backup.util.BackupUtil.execIncBackup(conf, changedFiles);
            if (result)
            {
                oprDesc = "成功执行备份计划：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            else
            {
                oprDesc = "执行备份计划失败：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
          
            writeOprLogs(ClientConfig.currentUser, oprType, oprDesc);

            return result;
        }

        public static void cleanBackupFile()
        {
            String oprType = "备份清理";
            String oprDesc = null;
            List<String> keepFiles = backup.util.BackupUtil.cleanBackupFile();
            // An empty list writes no log entry at all; otherwise each entry is wrapped in
            // brackets, giving [a][b] for two items.
            if (keepFiles.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                keepFiles.ForEach(itm => {
                    sb.Append("[").Append(itm).Append("]");
                });
                
                oprDesc = "成功清理备份数据：" + sb.ToString();
                writeOprLogs(ClientConfig.currentUser, oprType, oprDesc);
            }
            
        }

        /// <summary>
        /// 向服务器端发送文件操作日志。
        /// </summary>
        /// <param name="oprName"></param>
        /// <param name="oprType"></param>
        /// <param name="oprDesc"></param>
        public static void writeOprLogs(String oprName, String oprType, String oprDesc)
        {
            //client 客户端本机记录
            backup.util.BackupUtil.writeOprLogs(oprName, oprType,  oprDesc);
            //发送到远程服务器
            OperationLog ol = new OperationLog();
            // OprTime is taken here in local time, after the local log write has returned.
            ol.OprTime = DateTime.Now;
            ol.OprName = oprName;
            ol.OprType = oprType;
            ol.OprDesc = oprDesc;
            // The serialized entry is sent with the action code "01"; the local record was written
            // first, so it exists even if this call throws.
            ClientUtil.UpdateAction("01", JsonConvert.SerializeObject(ol));   
        }
    }
}
