/*
 * Holds the state of one FTP-style user session. FtpUser groups a command session, a data session,
 * a data listener, the remote data endpoint, and login, directory and transfer-mode settings.
 * FtpUserSeesion wraps a single TcpClient with text and binary readers and writers over the same
 * network stream, and shuts the socket down when it is closed.
 */
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace backup.client
{
    class FtpUser
    {
        /// <summary>
        /// 发送指令的会话
        /// </summary>
        public FtpUserSeesion commandSession { get; set; }

        /// <summary>
        /// 数据传输会话
        /// </summary>
        public FtpUserSeesion dataSession { get; set; }

        /// <summary>
        /// 端口监听器
        /// </summary>
        public TcpListener dataListener { get; set; }

        /// <summary>
        /// 发送数据端的IP和端口
        /// </summary>
        public IPEndPoint remoteEndPoint { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 用户工作目录
        /// </summary>
        public string workDir { get; set; }

        /// <summary>
        /// 当前工作目录，相对于用户工作目录的相对目录
        /// </summary>
        public string currentDir { get; set; }

        /// <summary>
        /// 登录是否成功
        /// </summary>
        public int loginOK { get; set; }

        /// <summary>
        /// 是否二进制传输文件
        /// </summary>
        public bool isBinary { get; set; }

        /// <summary>
        /// 是否是被动转换模式
        /// </summary>
        public bool isPassive { get; set; }

    }

    /// <summary>
    /// 比如：command session控制指令会话
    /// </summary>
    public class FtpUserSeesion
    {
        NetworkStream networkStream;
        /// <summary>
        /// These readonly members are assigned once, in the constructor.
        /// </summary>
        public readonly StreamReader streamReader;      //声明只读，可以赋值
        public readonly StreamWriter streamWriter;
        public readonly TcpClient tcpClient;
        public readonly BinaryReader binaryReader;
        public readonly BinaryWriter binaryWriter;

        public FtpUserSeesion(TcpClient client)
        {
            tcpClient = client;
            networkStream = client.GetStream();
            // All four readers and writers share one NetworkStream and the system default
            // encoding.
            streamReader = new StreamReader(networkStream, Encoding.Default);
            streamWriter = new StreamWriter(networkStream, Encoding.Default);
            // Each text write is sent at once without an explicit Flush.
            streamWriter.AutoFlush = true;
            binaryReader = new BinaryReader(networkStream, Encoding.Default);
            binaryWriter = new BinaryWriter(networkStream, Encoding.Default);
        }

        public void Close()
        {
            // Sending and receiving are shut down on the socket before it is closed, and then the
            // TcpClient is closed.
            this.tcpClient.Client.Shutdown(SocketShutdown.Both);
            this.tcpClient.Client.Close();
            this.tcpClient.Close();
        }
    }
}
