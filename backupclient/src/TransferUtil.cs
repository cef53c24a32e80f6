/*
 * Uploads one file to an FTP receiver and keeps the receiver URI, the FtpClient and that URI's
 * ServicePoint in static fields shared across calls. StartTransfer replaces all three on each call
 * and returns false, after logging, if login or upload fails. The Close methods reset these fields
 * independently; only CloseSocket also closes the ServicePoint's connections.
 */
using System;
using System.Net;
using NLog;

namespace backup.client
{
    /// <summary>
    /// 将文件上传到目标服务器的接收服务（FTP）
    /// </summary>
    public class TransferUtil
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 接收服务的地址
        /// </summary>
        private static Uri receiver;
        private static FtpClient sender;
        /// <summary>
        /// Keeps the FTP connections that the uploads leave open (KeepAlive).
        /// </summary>
        private static ServicePoint socket;

        public static bool StartTransfer(String address, int port, String file)
        {
            receiver = new Uri(String.Format("ftp://{0}:{1}/", address, port));
            socket = ServicePointManager.FindServicePoint(receiver);
            sender = new FtpClient();
            if (!sender.FtpLogin(address, port, ClientConfig.FTP_USERNAME, ClientConfig.FTP_PASSWORD))
            {
                log.Error("登录接收服务{0}失败", receiver);
                return false;
            }
            // The upload is attempted only after a successful login.
            if (!sender.UploadFile(file))
            {
                log.Error("上传文件{0}到{1}失败", file, receiver);
                return false;
            }
            return true;
        }

        public static void CloseReceiver()
        {
            receiver = null;
        }

        public static void CloseSender()
        {
            sender = null;
        }

        public static void CloseSocket()
        {
            if (socket != null)
            {
                // Passing null names the default connection group, so this closes the connections
                // opened on that group for the receiver's ServicePoint.
                socket.CloseConnectionGroup(null);
                socket = null;
            }
        }
    }
}
