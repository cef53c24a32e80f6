/*
 * Runs a Windows share migration from a form. It lists the shares defined under the Server
 * service's registry key and exports local users, groups and share definitions to files under
 * ConstConfig.BasePath\sf, then sends them with TransferUtil to the address and port typed in; the
 * restore buttons read the same files back from that folder and apply them. Both grids are bound
 * to the one shareFolderInfoBindingSource, filled in the constructor, so a row index means the
 * same item in either grid. User and group data come from parsing the text output of net user and
 * net localgroup through ReadOutput and a ParseOutput callback. Share export rewrites Path=
 * entries in the live key, saves it, then restores a saved copy, so those reg steps must keep that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using backup.util;
using System.IO;
using Newtonsoft.Json;
using MetroFramework.Forms;
using Microsoft.Win32;

namespace backup.client
{
    public partial class TransferConfigureForm : MetroForm
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Registry key under HKLM whose value names are share names and whose multi-string values
        /// hold entries such as Path=...; the reg save and restore commands below spell out the
        /// same key in full, so the two must stay in step.
        /// </summary>
        private static string path = "SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares";
        /// <summary>
        /// Subfolder of ConstConfig.BasePath that holds every file named below.
        /// </summary>
        private static string dir = "sf";
        /// <summary>
        /// Copy of the live share key, taken before the Path= rewrite and restored after it.
        /// </summary>
        private static string backupFile = "sharefolder.reg";
        /// <summary>
        /// Share key as saved with the target paths written in; this is the file uploaded, and the
        /// file bRestoreShareFolders_Click imports.
        /// </summary>
        private static string exportFile = "exported.reg";
        /// <summary>
        /// Two-line file: a JSON list of user names, then a JSON map from group name to member
        /// names.
        /// </summary>
        private static string usersFile = "users.dat";
        
        public TransferConfigureForm()
        {
            // InitializeComponent must run first, because InitShareFoldersList fills the binding
            // source and focuses a text box that it creates.
            InitializeComponent();
            InitShareFoldersList();
        }

        private void InitShareFoldersList()
        {
            // Clearing first keeps a repeated call from duplicating rows.
            shareFolderInfoBindingSource.Clear();
            GetShareFoldersFromReg().ForEach((info) => shareFolderInfoBindingSource.Add(info));
            tbTargetAddress.Focus();
        }

        /// <summary>
        /// Builds one ShareFolderInfo per value under the share key and returns an empty list when
        /// the key can't be opened. Example: value docs holding "Path=D:\docs" gives SFName docs
        /// and SFPath D:\docs.
        /// </summary>
        private List<ShareFolderInfo> GetShareFoldersFromReg()
        {
            List<ShareFolderInfo> configInfo = new List<ShareFolderInfo>();
            using (RegistryKey shareFolderList = Registry.LocalMachine.OpenSubKey(path, false))
            {
                if (shareFolderList != null)
                {
                    string[] shareFolderNames = shareFolderList.GetValueNames();
                    if (shareFolderNames != null)
                    {
                        foreach (string name in shareFolderNames)
                        {
                            ShareFolderInfo info = new ShareFolderInfo();
                            info.SFName = name;

                            // Values are cast to string[] as multi-strings. A share with no Path=
                            // entry keeps SFPath null, and if several entries start with Path= the
                            // last one wins.
                            string[] shareValues = (string[])shareFolderList.GetValue(name);
                            if (shareValues != null)
                            {
                                foreach (string str in shareValues)
                                {
                                    if (str.StartsWith("Path="))
                                    {
                                        info.SFPath = str.Substring("Path=".Length);
                                    }
                                }
                            }
                            // Target starts equal to source, which bExportShareFolders_Click
                            // treats as "leave this share's path alone".
                            info.SFTargetPath = info.SFPath;
                            configInfo.Add(info);
                        }
                    }
                }
            }
            
            return configInfo;
        }

        /// <summary>
        /// Reads users and groups, writes users.dat, then sends it. The file is written before the
        /// address and port are checked, so a missing address still leaves an updated users.dat
        /// behind.
        /// </summary>
        private void bExportUsersAndUpload_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes != MessageBox.Show("执行导出前，请打开接收导出数据的服务，确定已打开接收服务？", "导出结果提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                return;

            List<string> ulist = ReadUsers();
            // ReadUsers has already logged and shown the error when it returns null.
            if (ulist == null)
                return;
            Dictionary<string, List<string>> gulist = ReadUsersGroup(ulist);

            List<string> rsList = new List<string>();
            rsList.Add(JsonConvert.SerializeObject(ulist));
            rsList.Add(JsonConvert.SerializeObject(gulist));
            // Joins the two JSON documents with a newline. bRestoreUsers_Click splits the file on
            // that newline to get them back.
            string rsStr = String.Join(Environment.NewLine, rsList);

            string tmpPath = BackupUtil.PathCombine(ConstConfig.BasePath, dir);
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            tmpPath = BackupUtil.PathCombine(tmpPath, usersFile);
            BackupUtil.writeFile(tmpPath, rsStr);

            //传输文件
            string tAddress = tbTargetAddress.Text;
            string tPort = tbTargetPort.Text;
            if (string.IsNullOrWhiteSpace(tAddress))
            {
                MessageBox.Show("请指定目标服务器地址信息！", "上传结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (string.IsNullOrWhiteSpace(tPort))
            {
                MessageBox.Show("请指定目标服务器端口信息！", "上传结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A port outside the port range is refused like a missing one.
            int port;
            if (!int.TryParse(tPort, out port) || port > System.Net.IPEndPoint.MaxPort)
            {
                MessageBox.Show("请指定目标服务器端口信息！", "上传结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // tmpPath now names users.dat, the file that is sent.
            if (!TransferUtil.StartTransfer(tAddress, port, tmpPath))
            {
                MessageBox.Show("导出用户与组信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show("导出共享目录信息成功！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 读取系统用户表
        /// </summary>
        /// <returns></returns>
        private List<string> ReadUsers()
        {
            string rsStr;
            string rsInfo;
            // The text parsed below comes from rsInfo. If the command fails, the method logs,
            // shows a message box and returns null.
            if (!BackupUtil.execCmdCommand("net", "user", out rsStr, out rsInfo))
            {
                log.Error("读取用户列表信息失败，终止用户数据迁移");
                MessageBox.Show("读取用户列表信息失败，终止用户数据迁移", "用户信息迁移结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            //获取用户名称
            List<string> rs = new List<string>();
            // Names on a listed line are separated by runs of spaces. Splitting on a single space
            // leaves empty pieces, which are dropped. Example: "Administrator   Guest" gives
            // Administrator and Guest.
            ReadOutput(rsInfo, (inStr, outObj) =>
                {
                    foreach (string user in inStr.Split(' '))
                    {
                        if (user.Length > 0)
                            (outObj as List<string>).Add(user);
                    }
                }, rs);
            return rs;
        }

        /// <summary>
        /// 读取用户组表
        /// </summary>
        /// <param name="ulist">系统中存在的用户表，以便过滤组中不存在的成员</param>
        /// <returns></returns>
        private Dictionary<String, List<String>> ReadUsersGroup(List<string> ulist)
        {
            string rsStr;
            string rsInfo;
            // Parsed the same way as in ReadUsers. If the command fails, null is returned after
            // the error is shown.
            bool rs = BackupUtil.execCmdCommand("net", "localgroup", out rsStr, out rsInfo);
            if (!rs)
            {
                log.Error("读取用户组列表信息失败，终止用户数据迁移");
                MessageBox.Show("读取用户组列表信息失败，终止用户数据迁移", "用户信息迁移结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            //获取组列表
            Dictionary<String, List<String>> glist = new Dictionary<string, List<string>>();
            ReadOutput(rsInfo, (inStr, outObj) =>
            {
                List<string> userlist = new List<string>();
                // Drops the first character of each listed line, the marker net localgroup prints
                // in front of a group name.
                string gname = inStr.Substring(1);
                // Dictionary.Add throws on a repeated name. The group is added before its members
                // are read, so a group whose member query fails stays in the map with an empty
                // list.
                glist.Add(gname, userlist);
                string memberInfo;
                // rs and rsStr are the outer locals, reused for each group's query. The name is
                // quoted so a group name with spaces stays one argument.
                rs = BackupUtil.execCmdCommand("net", "localgroup " + QuoteArgument(gname), out rsStr, out memberInfo);
                if(!rs)
                {
                    log.Error("读取组用户列表信息失败，继续读取下一个组用户列表信息");
                    return;
                }
                ReadOutput(memberInfo, (line, objResult) =>
                {
                    // Only members found in ulist are kept, so accounts that net user did not list
                    // are left out. Members are added through the captured gname, not through
                    // objResult.
                    if (ulist.Contains(line))
                    {
                        glist[gname].Add(line);//添加到组用户列表
                    }
                }, glist);
            }, glist);

            return glist;
        }

        /// <summary>
        /// 解析命令执行后返回的结果
        /// </summary>
        /// <param name="parseOutput"></param>
        /// <param name="objResult"></param>
        private void ReadOutput(string output, ParseOutput parseOutput, object objResult)
        {
            // Splitting on both characters of a CRLF newline leaves an empty string between each
            // \r and \n. Example: "a\r\nb" becomes a, "", b. The empty entries are skipped below.
            string[] rsList = output.Split(Environment.NewLine.ToCharArray());
            bool isStart = false;//是否是列表阶段
            foreach (string line in rsList)
            {
                // Lines before the first line starting with -- are header text and are ignored. If
                // no such line exists, the callback is never called.
                if (line.StartsWith("--"))
                {//表示分隔线，表示内容开始
                    isStart = true;
                }
                else if (isStart)
                {
                    // A line starting with 命令 ends the listing. Neither that line nor anything
                    // after it reaches the callback.
                    if (line.StartsWith("命令"))
                    {//表示内容结束
                        log.Info("读取用户信息结束");
                        return;
                    }
                    else
                    {
                        if (line.Length > 0)
                        {
                            parseOutput(line, objResult);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将命令参数用引号包裹
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Wraps the value in double quotes and turns each embedded quote into \". Null becomes
            // an empty quoted string. Example: ab"c gives "ab\"c".
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// 导出共享目录并上传到目标服务器中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bExportShareFolders_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes != MessageBox.Show("执行导出前，请打开接收导出数据的服务，确定已打开接收服务？", "导出结果提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                return;

            // Any exception below, including port text that Convert.ToInt32 can't read, ends in
            // the catch with a logged error and a message box.
            try
            {   
                string tmpPath = BackupUtil.PathCombine(ConstConfig.BasePath, dir);
                if (!Directory.Exists(tmpPath))
                    {
                            Directory.CreateDirectory(tmpPath);
                    }
                //备份原始文件
                tmpPath = BackupUtil.PathCombine(tmpPath, backupFile);
                // With /y, reg save overwrites an existing sharefolder.reg.
                string info;
                //实现共享目录信息备份
                if (!BackupUtil.execCmdCommand("reg", "save HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares \"" + tmpPath + "\" /y", out info))
                {
                    MessageBox.Show("导出共享目录信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //修改导出的目录文件
                bool isChanged = false;
                // Opened writable. The rewrite below changes the live share definitions until the
                // restore step puts the saved copy back.
                using (RegistryKey shareFolderList = Registry.LocalMachine.OpenSubKey(path, true))
                {
                    if (shareFolderList != null)
                    {
                        string[] shareFolderNames = shareFolderList.GetValueNames();
                        if (shareFolderNames != null)
                        {
                            foreach (string name in shareFolderNames)
                            {
                                string[] shareValues = (string[])shareFolderList.GetValue(name);
                                foreach (ShareFolderInfo infoObj in shareFolderInfoBindingSource.List)
                                {
                                    // A row applies only when its target path differs from its
                                    // source and its name matches this value. Example: docs with
                                    // SFPath D:\docs and SFTargetPath E:\docs turns Path=D:\docs
                                    // into Path=E:\docs.
                                    if (!infoObj.SFPath.Equals(infoObj.SFTargetPath) && name.Equals(infoObj.SFName) && shareValues != null)
                                    {
                                        //only modify share folder which was configured by the transferservice
                                        for (int i = 0; i < shareValues.Length; i++)
                                        {
                                            if (shareValues[i].StartsWith("Path="))
                                            {
                                                shareValues[i] = "Path=" + infoObj.SFTargetPath;
                                                isChanged = true;
                                            }
                                        }
                                    }
                                }
                                // isChanged is reset for each value, so only values that had a
                                // Path= entry replaced are written back.
                                if (isChanged)
                                {
                                    shareFolderList.SetValue(name, shareValues, RegistryValueKind.MultiString);
                                    isChanged = false;
                                }
                            }
                        }
                    }
                }

                // exported.reg is saved while the key still holds the target paths, so the
                // uploaded file carries them.
                string epath = BackupUtil.PathCombine(ConstConfig.BasePath, dir);
                epath = BackupUtil.PathCombine(epath, exportFile);
                //实现共享目录信息导出
                if (!BackupUtil.execCmdCommand("reg", "save HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares \"" + epath + "\" /y", out info))
                {
                    // The live share paths were rewritten above: the saved originals go back.
                    BackupUtil.execCmdCommand("reg", "restore HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares \"" + tmpPath + "\"", out info);
                    MessageBox.Show("导出共享目录信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                //还原配置文件
                if (!BackupUtil.execCmdCommand("reg", "restore HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares \"" + tmpPath + "\"", out info))
                {
                    // This branch is reached after exported.reg was saved but the restore failed,
                    // so the live key still holds the target paths.
                    MessageBox.Show("导出共享目录信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //传输文件
                string tAddress = tbTargetAddress.Text;
                string tPort = tbTargetPort.Text;
                if (string.IsNullOrWhiteSpace(tAddress))
                {
                    MessageBox.Show("请指定目标服务器地址信息！", "上传结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (string.IsNullOrWhiteSpace(tPort))
                {
                    MessageBox.Show("请指定目标服务器端口信息！", "上传结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // epath is exported.reg, the file carrying the target paths.
                if (!TransferUtil.StartTransfer(tAddress, Convert.ToInt32(tPort), epath))
                {
                    MessageBox.Show("导出共享目录信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                MessageBox.Show("导出共享目录信息成功！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                log.Error("导出共享目录信息失败！" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageBox.Show("导出共享目录信息失败！", "导出结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Imports exported.reg from BasePath\sf into the live share key and creates any share
        /// folder that doesn't exist. It then restarts the Server service (LanmanServer), which
        /// reads share definitions from that key. The grids are not reloaded and still show what
        /// the constructor read.
        /// </summary>
        private void bRestoreShareFolders_Click(object sender, EventArgs e)
        {
            string tmpPath = BackupUtil.PathCombine(ConstConfig.BasePath, dir);
            tmpPath = BackupUtil.PathCombine(tmpPath, exportFile);
            if (!File.Exists(tmpPath))
            {
                MessageBox.Show("未找到待导入的共享目录信息文件，导入失败！", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string info; //实现共享目录信息导入
            // reg restore replaces the contents of the Shares key with those of the file.
            if (!BackupUtil.execCmdCommand("reg", "restore HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Shares \"" + tmpPath + "\"", out info))
            {
                MessageBox.Show("导入共享目录信息失败！", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            //再进行文件迁移
            System.Threading.Thread.Sleep(2000);
            List<ShareFolderInfo> list = GetShareFoldersFromReg();
            log.Debug(string.Format("共享目录总数：{0}", list.Count));
            list.ForEach((shareFolder) =>
            {
                log.Debug("共享目录" + shareFolder.SFPath);
                if (!Directory.Exists(shareFolder.SFPath))
                {
                    // Folders are created at the imported paths, which are the target paths
                    // written in during export.
                    Directory.CreateDirectory(shareFolder.SFPath);
                }
            });

            // Stop, pause two seconds, start. The results of these calls are not checked before
            // the success message.
            ServiceUtil.ServiceStop("LanmanServer");
            System.Threading.Thread.Sleep(2000);
            ServiceUtil.ServiceStart("LanmanServer");
            MessageBox.Show("导入共享目录信息成功！", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void tbPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets only digits and backspace (8) through; setting Handled drops the key. Pasted
            // text doesn't pass through KeyPress, so the port text can still hold other characters
            // and is parsed again before use.
            if (!Char.IsNumber(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        private void tbAddress_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter plus '.', so only dotted numeric addresses can be typed, not host names.
            if (!Char.IsNumber(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        private void bLoginRemote_Click(object sender, EventArgs e)
        {
            // The row index is used as an index into the full bound list. That works because
            // dgvLoginUser is bound to the same source as dgvShareFolders.
            if (dgvLoginUser.SelectedRows.Count <= 0)
            {
                MessageBox.Show("请选择要设置访问用户的共享目录！", "共享目录访问用户设置提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            List<ShareFolderInfo> list = new List<ShareFolderInfo>();
            list.AddRange(shareFolderInfoBindingSource.List.Cast<ShareFolderInfo>());
            TransferUserForm form = new TransferUserForm(list, dgvLoginUser.SelectedRows[0].Index, tbTargetAddress.Text);
            // Modal; the dialog is disposed once it closes.
            form.ShowDialog(this);
            form.Dispose();
        }

        private void TransferConfigureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            releaseSocket();
        }

        private void releaseSocket()
        {
            // Closes TransferUtil's receiver, then its sender, then its socket.
            TransferUtil.CloseReceiver();
            TransferUtil.CloseSender();
            TransferUtil.CloseSocket();
        }

        private void bUploadSharedContent_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes != MessageBox.Show("执行文件迁移前，请首先迁移共享目录，确定已迁移共享目录？", "导出结果提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                return;

            // For each bound row, opens a connection to RemoteUri with the row's login user and
            // password. When that succeeds, it copies SFPath into RemoteUri. A row whose
            // connection fails is skipped without a message, errorInfo is never read, and no
            // summary is shown at the end.
            foreach (ShareFolderInfo info in shareFolderInfoBindingSource.List)
            {
                string errorInfo;
                if(BackupUtil.CreateRemoteConnection(info.RemoteUri, info.LoginUserName, info.LoginPassword, out errorInfo))
                {
                    BackupUtil.copyFiles(info.SFPath, info.RemoteUri);
                    log.Info("已执行从（" + info.SFPath + "）到（" + info.RemoteUri + "）的文件迁移");
                }
            }
        }

        private void bRestoreUsers_Click(object sender, EventArgs e)
        {
            // Reverses the user export. It creates the users missing here with one password from
            // NewPasswordForm, then the missing groups, then the missing memberships. The outcome
            // of each net call is not checked; the completion message appears once all have run.
            try
            {
                string filePath;
                filePath = BackupUtil.PathCombine(ConstConfig.BasePath, dir);
                filePath = BackupUtil.PathCombine(filePath, usersFile);
                if (!File.Exists(filePath))
                {
                    MessageBox.Show("没有找到上传的用户与用户组信息，请先上传后导入", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string rsList, rsInfo;
                rsList = BackupUtil.readFile(filePath, out rsInfo);
                if (!string.IsNullOrWhiteSpace(rsList))
                {
                    //反序列化得到用户与用户组信息
                    string[] dataLines = rsList.Split(Environment.NewLine.ToCharArray());
                    // A file written with CRLF splits into three entries: users JSON, an empty
                    // string, groups JSON. Example: "[..]\r\n{..}" gives [..], "", {..}.
                    if (dataLines.Length >= 2)
                    {

                        List<string> ulist = JsonConvert.DeserializeObject<List<string>>(dataLines[0]);
                        List<string> systemUsers = ReadUsers();
                        if (systemUsers == null)
                            return;

                        //将新的用户与系统中的用户作对比，找到系统中不存在的用户
                        HashSet<string> newUsers = new HashSet<string>(ulist);
                        // newUsers now holds the names in the file that net user doesn't list
                        // here.
                        newUsers.ExceptWith(systemUsers);
                        //添加用户，并初始化一个密码
                        if (newUsers.Count > 0)
                        {//如果有新用户存在，则设置新用户密码
                            // The password is asked for once and given to every new user. Cancel
                            // stops the import before anything is added.
                            NewPasswordForm npf = new NewPasswordForm();
                            if (DialogResult.OK == npf.ShowDialog(this))
                            {
                                string password = npf.Password;
                                foreach (string nuser in newUsers)
                                {
                                    //添加新用户
                                    string addInfo;
                                    BackupUtil.execCmdCommand("net", "user " + QuoteArgument(nuser) + " " + QuoteArgument(password) + " /add", out addInfo);
                                }
                            }
                            else
                            {
                                MessageBox.Show("用户数据导入终止", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                npf.Dispose();
                                return;
                            }
                            npf.Dispose();
                        }

                        //添加用户组
                        Dictionary<string, List<string>> glist =
                                            JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(string.IsNullOrWhiteSpace(dataLines[1]) && dataLines.Length == 3 ? dataLines[2] : dataLines[1]);
                        //先读取本机用户组信息，然后获取不同的组，执行添加
                        Dictionary<string, List<string>> systemGulist = ReadUsersGroup(systemUsers);
                        // The group map came from dataLines[2] when the second entry was blank and
                        // there were exactly three, otherwise from dataLines[1]. Groups not yet
                        // local are created first, so the loop below can add members to them.
                        HashSet<string> newGroups = new HashSet<string>(glist.Keys);
                        newGroups.ExceptWith(systemGulist.Keys);
                        foreach (string group in newGroups)
                        {
                            //添加新用户组
                            string addInfo;
                            BackupUtil.execCmdCommand("net", "localgroup " + QuoteArgument(group) + " /add", out addInfo);
                        }

                        //添加各新用户组的用户
                        foreach (KeyValuePair<string, List<string>> kv in glist)
                        {
                            // systemGulist was read with systemUsers, the list taken before new
                            // users were added, so its member lists only name users that already
                            // existed.
                            string groupName = kv.Key;
                            newUsers = new HashSet<string>(kv.Value);
                            List<string> existUsers;
                            // For an existing group, members it already has are removed from the
                            // set. For a new group, every listed member is added.
                            if (systemGulist.TryGetValue(groupName, out existUsers))
                            {//如果系统中存在该组，则将新用户组中的用户列表里面存在的用户减去
                                newUsers.ExceptWith(existUsers);
                            }
                            //将新的成员添加到新的组
                            if (newUsers.Count > 0)
                            {
                                //添加该组中的新用户
                                foreach (string user in newUsers)
                                {//将所有新用户添加到新组中
                                    string addInfo;
                                    BackupUtil.execCmdCommand("net", "localgroup " + QuoteArgument(groupName) + " " + QuoteArgument(user) + " /add", out addInfo);
                                }
                            }
                        }
                        //完成操作
                    }
                    else
                    {
                        MessageBox.Show("上传的用户数据信息不正确，无法执行导入", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("上传的用户数据信息不正确，无法执行导入", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                MessageBox.Show("用户与组信息导入完成", "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                log.Error("导入用户与组信息异常，" + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageBox.Show("导入用户与组信息异常，" + ex.Message, "导入结果提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void l_openExplorer_Click(object sender, EventArgs e)
        {
            // Opens Explorer at the transfer-server program folder under BasePath.
            System.Diagnostics.Process.Start("Explorer.exe", BackupUtil.PathCombine(ConstConfig.BasePath, ClientConfig.TRANSFER_SERVER_PROGRAM_PATH));
        }

        private void dgvShareFolders_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells have index -1 and are skipped.
            if (e.ColumnIndex != -1 && e.RowIndex != -1 && !dgvShareFolders.Rows[e.RowIndex].IsNewRow)
            {
                // Convert.ToString gives an empty string for a null value, so empty cells keep
                // their current tooltip. Other cells show their full text as the tooltip.
                string cellValue = Convert.ToString(dgvShareFolders[e.ColumnIndex, e.RowIndex].Value);
                if (cellValue != "")
                {
                    dgvShareFolders[e.ColumnIndex, e.RowIndex].ToolTipText = cellValue;
                }
            }
            
        }

        /// <summary>
        /// Callback for ReadOutput. It receives each non-empty listed line and the state object
        /// passed in.
        /// </summary>
        delegate void ParseOutput(string line, object objResult);
    }
}
