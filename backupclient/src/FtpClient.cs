/*
 * Minimal FTP uploader built on FtpWebRequest. FtpLogin stores the server URI and credentials and
 * proves them by listing the root directory. UploadFile then streams a local file into that root
 * under its bare file name. FtpLogin has to be called first, because every request is built from
 * the ftpUri and nc fields it sets. Failures of the request itself are logged and reported as
 * false.
 */
using System;
using System.Text;
using System.Net;
using NLog;
using System.IO;

namespace backup.client
{
    /// <summary>
    /// FTP客户端
    /// 此类只适合于备份时使用
    /// </summary>
    class FtpClient
    {
        Logger log = LogManager.GetCurrentClassLogger();
        string ftpUri;
        /// <summary>
        /// Credentials set by FtpLogin and attached to every request.
        /// </summary>
        NetworkCredential nc;

        /// <summary>
        /// 创建登录
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        public bool FtpLogin(string address, int port, string userName, string userPwd)
        {
            ftpUri = string.Format("ftp://{0}:{1}/", address, port);
            nc = new NetworkCredential(userName, userPwd);

            //声明FTP的网址
            string uri = ftpUri;
            // Keeps only the text before the first space, if there is one.
            uri = uri.Split(' ')[0];

            //拿到FTP服务器上的文件
            FtpWebRequest request = CreateFtpWebRequest(uri, WebRequestMethods.Ftp.ListDirectoryDetails);
            // A null response means the directory listing failed, and that is reported as a failed
            // login.
            FtpWebResponse response = GetFtpResponse(request);
            if (response == null)
            {
                return false;
            }
            Stream responseStream = response.GetResponseStream();
            StreamReader sr = new StreamReader(responseStream, Encoding.Default);

            //关闭数据流
            sr.ReadToEnd();
            // The listing is read to the end and discarded. Only the fact that it arrived matters.
            sr.Close();
            responseStream.Close();
            response.Close();//表示现在三个对象的等待已经结束
            return true;
        }

        /// <summary>
        /// 创建FTP请求对象
        /// </summary>
        /// <param name="uri">要连接的地址</param>
        /// <param name="requestMethod">指令</param>
        /// <returns></returns>
        private FtpWebRequest CreateFtpWebRequest(string uri, string requestMethod)
        {
            //拿到FTP服务器上的文件
            FtpWebRequest result = (FtpWebRequest)WebRequest.Create(uri);
            // Null until FtpLogin has run.
            result.Credentials = nc;
            //请求结束后保持连接
            result.KeepAlive = true;
            //指定执行什么命令
            result.Method = requestMethod;
            //指定数据传输类型
            result.UseBinary = true;
            return result;
        }

        /// <summary>
        /// 获取FTP服务器响应
        /// </summary>
        /// <param name="request"></param>
        /// <returns>响应对象，null-当无法获取响应时</returns>
        private FtpWebResponse GetFtpResponse(FtpWebRequest request)
        {
            try
            {
                // Any exception, such as a rejected login or an unreachable server, is logged and
                // returned as null.
                return (FtpWebResponse)request.GetResponse();
            }
            catch (Exception e)
            {
                log.Error(e, "获取FTP服务器响应失败，" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fileName">待上传的文件绝对路径</param>
        /// <returns></returns>
        public bool UploadFile(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);

            try
            {
                string uri = ftpUri + fileName.Substring(fileName.LastIndexOf("\\") + 1);
                FtpWebRequest request = CreateFtpWebRequest(uri, WebRequestMethods.Ftp.UploadFile);
                request.ContentLength = fi.Length;

                // Copies the file in 8196-byte chunks until Read returns 0, which marks the end of
                // the file.
                int buffLength = 8196;
                byte[] buff = new byte[buffLength];
                using (FileStream fs = fi.OpenRead())
                using (Stream ss = request.GetRequestStream())
                {
                    int contentLen = fs.Read(buff, 0, buffLength);
                    while (contentLen != 0)
                    {
                        ss.Write(buff, 0, contentLen);
                        contentLen = fs.Read(buff, 0, buffLength);
                    }
                    // The request stream is closed before the response is fetched, which ends the
                    // data transfer.
                    ss.Close();
                    fs.Close();
                }

                // A null response means GetFtpResponse has already logged the failure.
                FtpWebResponse response = GetFtpResponse(request);
                if (response == null)
                {
                    log.Error("服务器未响应...");
                    return false;
                }

                // The server's status code and description are logged on success.
                log.Info("上传完毕，服务器返回：" + response.StatusCode.ToString() + " " + response.StatusDescription);
                response.Close();
                return true;
            }
            catch (WebException e)
            {
                // Only WebException is caught here.
                log.Error(e, string.Format("上传发生错误，返回信息为：{0}，{1}{2}{3}", e.Status, e.Message, Environment.NewLine, e.StackTrace));
                return false;
            }
        }
    }
}
