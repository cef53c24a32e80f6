/*
 * Entry point that loads the shared and client configuration and then exits if another instance is
 * found, after passing that instance to HandleRunningInstance. Otherwise it shows the login
 * dialog, quitting unless it returns OK, then builds the main form, starts the client service and
 * runs the message loop on that form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using backup.util;

namespace backup.client
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：登录后打开主窗口。
        /// </summary>
        [STAThread]
        static void Main()
        {
            ConstConfig.InitConfig(null);
            ClientConfig.InitConfig();
            Process instance = ClientUtil.RunningInstance();
            if (instance != null)
            {
                ClientUtil.HandleRunningInstance(instance);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The login form is disposed before the main form exists; closing it with anything but
            // OK ends the program without creating MainForm.
            using (LoginForm loginForm = new LoginForm())
            {
                if (loginForm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }
            // The main form sets ClientUtil.UpdateAction, which the scheduled jobs log through.
            MainForm mainForm = new MainForm();
            ClientUtil.InitClientService();
            Application.Run(mainForm);
        }
    }
}
