/*
 * Lets the user back up and restore the Group Policy registry key through the Windows reg tool.
 * The two "..." handlers only fill the path text boxes after a file dialog and a
 * ClientUtil.confirmRemoteUser check. The backup and restore handlers read those boxes directly,
 * so a typed path takes the same route. Each action checks the path, asks
 * ClientUtil.remoteFolderConfirm, runs reg through BackupUtil.execCmdCommand, then shows a message
 * box and writes an operation log entry under ClientConfig.currentUser.
 */
using System;
using System.IO;
using System.Windows.Forms;
using backup.util;

namespace backup.client
{
    public partial class GPBackupAndRestore : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// 组策略的注册表路径
        /// </summary>
        private static string GroupPolicyKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy";
        public GPBackupAndRestore()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 点击 "备份组策略", 弹出备份文件选择对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bGroupPolicyBackupFile_Click(object sender, EventArgs e)
        {
            // The dialog suggests gpbackup.dat as the file name, in whatever folder it opens on.
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.FileName = "gpbackup.dat";
            sfd.Title = "选择导出到文件";

            if (sfd.ShowDialog(this) == DialogResult.OK)
            {
                // When confirmRemoteUser refuses the chosen file, the text box keeps its previous
                // value.
                if (!ClientUtil.confirmRemoteUser(sfd.FileName))
                {
                    return;
                }

                this.tbGroupPolicyBackup.Text = sfd.FileName;
            }
        }

        /// <summary>
        /// 点击 "备份组策略信息"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bGroupPolicyBackup_Click(object sender, EventArgs e)
        {
            string gpPath = this.tbGroupPolicyBackup.Text;
            // An empty, whitespace-only or quote-containing path falls through to the error box. A
            // double quote is refused because the path is wrapped in double quotes on the reg
            // command line and would end that argument early.
            if (!string.IsNullOrWhiteSpace(gpPath) && gpPath.IndexOf('"') < 0)
            {
                DirectoriesPair pair = new DirectoriesPair(null, gpPath);

                if (ClientUtil.remoteFolderConfirm(pair, DirectoriesPair.DirType.SAVE, this))
                {
                    string ret;
                    // For a path C:\bk\gp.dat the arguments become: save
                    // "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy"
                    // "C:\bk\gp.dat" /y, where /y lets reg overwrite an existing file without
                    // prompting.
                    if (BackupUtil.execCmdCommand("reg", "save \"" + GPBackupAndRestore.GroupPolicyKey + "\" \"" + gpPath + "\" /y", out ret))
                    {
                        MessageBox.Show("备份组策略信息成功", "备份组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ClientUtil.writeOprLogs(ClientConfig.currentUser, "备份组策略", "备份组策略信息成功");
                    }
                    else
                    {
                        MessageBox.Show("备份组策略信息失败", "备份组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // The text that execCmdCommand returned in ret is appended to the log
                        // entry, so the reason for the failure is kept.
                        ClientUtil.writeOprLogs(ClientConfig.currentUser, "备份组策略", "备份组策略信息失败，" + ret);
                    }
                }
            }
            else
            {
                MessageBox.Show("请首先选择保存组策略信息的文件", "备份组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 点击 "还原组策略", 弹出还原文件选择对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bGroupPolicyRestoreFile_Click(object sender, EventArgs e)
        {
            // Unlike the backup dialog, no default file name or filter is set, so any file can be
            // picked here.
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = "选择组策略信息备份文件";

            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                if (!ClientUtil.confirmRemoteUser(ofd.FileName))
                {
                    return;
                }

                this.tbGroupPolicyRestore.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// 点击 "还原组策略信息"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bGroupPolicyRestore_Click(object sender, EventArgs e)
        {
            string gpPath = this.tbGroupPolicyRestore.Text;
            // Same path rules as the backup handler, for the same quoting reason.
            if (!string.IsNullOrWhiteSpace(gpPath) && gpPath.IndexOf('"') < 0)
            {
                DirectoriesPair pair = new DirectoriesPair(null, gpPath);

                if (ClientUtil.remoteFolderConfirm(pair, DirectoriesPair.DirType.SAVE, this))
                {
                    // 第一行 [HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Group Policy]
                    string key = null;

                    // The whole file is read here before reg runs, so for a missing or unreadable
                    // file reg restore is never started.
                    try
                    {
                        using (StreamReader sr = new StreamReader(gpPath))
                        {
                            // Every line is read to the end of the file. A file with no line
                            // starting with a bracket passes the check and goes on to reg.
                            while (!sr.EndOfStream)
                            {
                                key = sr.ReadLine();

                                // Leading whitespace is trimmed before the check. Any bracketed line
                                // naming a key other than the group policy key shows the warning and
                                // stops the restore, and lines without a bracket are ignored.
                                if (key.Trim().StartsWith("[") && !key.Trim().StartsWith("[" + GPBackupAndRestore.GroupPolicyKey))
                                {
                                    MessageBox.Show("指定的组策略信息备份文件不是有效的组策略备份文件！", "还原组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    return;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while opening or reading the file is shown as a restore
                        // failure, and the log entry carries the exception message.
                        MessageBox.Show("还原组策略信息失败", "还原组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ClientUtil.writeOprLogs(ClientConfig.currentUser, "还原组策略", "还原组策略信息失败，" + ex.Message);
                        return;
                    }

                    string ret;
                    // No /y flag is passed here. reg restore writes the saved hive back onto the
                    // Group Policy key, replacing that key's current contents.
                    if (BackupUtil.execCmdCommand("reg", "restore \"" + GPBackupAndRestore.GroupPolicyKey + "\" \"" + gpPath + "\"", out ret))
                    {
                        MessageBox.Show("还原组策略信息成功", "还原组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ClientUtil.writeOprLogs(ClientConfig.currentUser, "还原组策略", "还原组策略信息成功");
                    }
                    else
                    {
                        MessageBox.Show("还原组策略信息失败", "还原组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // As with backup, the failure text from ret goes into the log entry.
                        ClientUtil.writeOprLogs(ClientConfig.currentUser, "还原组策略", "还原组策略信息失败，" + ret);
                    }
                }
            }
            else
            {
                MessageBox.Show("请首先选择组策略信息的备份文件", "还原组策略信息结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
