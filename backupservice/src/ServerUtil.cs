/*
 * Runs full backups, incremental backups and backup cleanup through BackupUtil, then turns each
 * result into an operation log entry. writeOprLogs writes that entry to the local log through
 * BackupUtil. It also serializes the entry to JSON and, if the client process is running, pushes
 * it to the client interface over a named pipe. Each push runs on the thread pool, and any failure
 * is logged rather than thrown, so callers never wait on delivery or see its errors.
 */
using backup.util;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace backup.service
{
    class ServerUtil
    {
        /// <summary>
        /// Only used to record failures while pushing data over the pipe.
        /// </summary>
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 执行全量备份
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public static bool execFullBackup(Config conf)
        {
            string oprType = "全量备份";
            string oprDesc = null;

            // The result is returned as is, and a log entry is written whether it succeeded or
            // failed, naming the backup directories joined by commas.
            bool retBool = BackupUtil.execFullBackup(conf);
            if (retBool)
            {
                oprDesc = "成功执行备份计划：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            else
            {
                oprDesc = "执行备份计划失败：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            writeOprLogs(ServerConfig.SERVICE_USER_NAME, oprType, oprDesc);

            return retBool;
        }

        /// <summary>
        /// 执行增量备份
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="changedFiles"></param>
        /// <returns></returns>
        public static bool execIncBackup(Config conf, Dictionary<string, List< string>> changedFiles)
        {
            string oprType = "增量备份";
            string oprDesc = null;

            // Same flow as the full backup; changedFiles is passed straight through to BackupUtil.
            bool retBool = BackupUtil.execIncBackup(conf, changedFiles);
            if (retBool)
            {
                oprDesc = "成功执行备份计划：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            else
            {
                oprDesc = "执行备份计划失败：" + LogUtil.BuildBackupDirAsString(conf, ",");
            }
            writeOprLogs(ServerConfig.SERVICE_USER_NAME, oprType, oprDesc);

            return retBool;
        }

        /// <summary>
        /// 执行清理
        /// </summary>
        public static void cleanBackupFile()
        {
            string oprType = "备份清理";
            string oprDesc = null;
            List<string> fileList = BackupUtil.cleanBackupFile();

            // An empty list writes no log entry at all. For cleaned items a and b, the description
            // ends with "[a][b]".
            if (fileList.Count> 0)
            {
                StringBuilder sb = new StringBuilder();
                fileList.ForEach(itm =>
                {
                    sb.Append("[").Append(itm).Append("]");
                });

                oprDesc = "成功清理备份数据：" + sb.ToString();
                writeOprLogs(ServerConfig.SERVICE_USER_NAME, oprType, oprDesc);
            }
        }

        /// <summary>
        /// 写入日志到文件及界面
        /// </summary>
        /// <param name="oprName"></param>
        /// <param name="oprType"></param>
        /// <param name="oprDesc"></param>
        public static void writeOprLogs(string oprName, string oprType, string oprDesc)
        {
            //写到本地日志
            BackupUtil.writeOprLogs(oprName, oprType, oprDesc);

            //显示在界面
            OperationLog operLog = new OperationLog();
            operLog.OprTime = DateTime.Now;//操作日期
            operLog.OprName = oprName;//操作名称
            operLog.OprType = oprType;//操作类型
            operLog.OprDesc = oprDesc;//操作描述
            // The type code "01" is joined to the JSON with no separator, so the receiving side
            // must split off the first two characters to find the type.
            UpdateAction("01", Newtonsoft.Json.JsonConvert.SerializeObject(operLog));//操作类型，数据，在客户端截取
        }

        /// <summary>
        /// 更改记录发送到本地客户端
        /// </summary>
        /// <param name="rsType"></param>
        /// <param name="rsDsc"></param>
        private static void UpdateAction(string rsType, string rsDsc)
        {
            // If the client process is not running, the message is dropped, not queued for later.
            if (CommonUtil.ProcessExist(ConstConfig.ClientProcessName))
            {
                // The pipe stream is created on the calling thread and passed in as the work item
                // state; the work item owns it and always closes it in finally.
                ThreadPool.QueueUserWorkItem(obj =>
                {
                    NamedPipeClientStream client = (NamedPipeClientStream)obj;
                    try
                    {
                        // Waits up to 1000 ms for the server end; a timeout lands in the catch and
                        // is only logged.
                        client.Connect(1000);
                        //客户端界面推送数据
                        using (var writer = new System.IO.StreamWriter(client))
                        {
                            // Disposing the writer flushes the text before the pipe is closed.
                            writer.Write(rsType + rsDsc);
                        }
                    }
                    catch (Exception err)
                    {
                        log.Error(err, "将配置变更发送到界面异常，" + err.Message + Environment.NewLine + err.StackTrace);
                    }
                    finally
                    {
                        client.Close();
                    }
                },
                //推送介质 
                new NamedPipeClientStream(".", ConstConfig.ClientPipeName, PipeDirection.InOut,
                PipeOptions.Asynchronous, TokenImpersonationLevel.None));
            }
        }
    }
}
