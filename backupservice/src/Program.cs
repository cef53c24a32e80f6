/*
 * Starts the Windows service process by handing a single BackupService instance to the service
 * control manager.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace backup.service
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new BackupService() });
        }
    }
}
