/*
 * Lets the user edit the set of ports opened by firewall rules that share
 * ClientConfig.FIREWALL_POLICY_NAME. The constructor reads the existing rules through FirewallUtil
 * into the policies dictionary and shows each one as a "port-protocol-打开" string in lbPolicies.
 * The add, delete and clear buttons change only that bound string list. Saving compares the list
 * with the dictionary and adds or removes rules per protocol. It then deletes every rule whose
 * port no longer appears and reloads the dictionary. addToListBox, InitPoliciesList and
 * bSavePolicy_Click must all agree on that string format.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using backup.util;

using System.Collections.Generic;
using MetroFramework.Forms;
using System.Text;

namespace backup.client {
    public partial class FirewallConfigureForm : MetroForm {

        /// <summary>
        /// Keyed by port text as FirewallUtil reports it; bSavePolicy_Click removes each port it
        /// keeps, so whatever is left after its first loop marks rules to delete.
        /// </summary>
        Dictionary<string,FirewallPolicyInfo> policies = null;

        public FirewallConfigureForm() {
            InitializeComponent();
            // Index 2 selects the third item, 所有, which bSavePolicy_Click treats as both TCP and
            // UDP, so new entries default to both protocols.
            cbPolicyProtocol.SelectedIndex = 2;
            InitPoliciesList();
        }

        private void InitPoliciesList() {
            policies = FirewallUtil.ListNetFwPorts(ClientConfig.FIREWALL_POLICY_NAME);
            List<String> ports = new List<String>();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<String, FirewallPolicyInfo> kv in policies) {
                String port = kv.Key;
                String protocol = kv.Value.Protocol;
                // For example, key "80" with protocol "TCP" becomes "80-TCP-打开"; the builder is
                // cleared after each entry so the strings don't run together.
                sb.Append(port).Append("-").Append(protocol).Append("-打开");
                ports.Add(sb.ToString());
                sb.Clear();
            }
            // Sorting compares strings, so "443-TCP-打开" comes before "80-TCP-打开".
            ports.Sort();
            lbPolicies.DataSource = ports;
        }

        private void bOpenFirewall_Click(object sender, EventArgs e) {
            Process.Start("wf.msc");
        }

        private void bSavePolicy_Click(object sender, EventArgs e) {
            List<String> ports = (List<String>)lbPolicies.DataSource;
            foreach (String port in ports) {
                // Only entries that split into exactly three parts are applied; any others are
                // skipped.
                String[] items = port.Split('-');
                if (items.Length != 3) {
                    continue;
                }
                String curPort = items[0];
                FirewallPolicyInfo firewallPolicy = null;
                if (policies.TryGetValue(curPort, out firewallPolicy)) {
                    //规则已存在，更新规则
                    if ("打开".Equals(items[2])) {
                        //打开端口
                        if ("所有".Equals(items[1])) {
                            // The list asks for 所有 while only one protocol is open, so the missing
                            // one is added; an existing rule of any other protocol is left alone.
                            // Removing the port from policies marks it as kept.
                            if ("TCP".Equals(firewallPolicy.Protocol)) {
                                FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "UDP");
                            } else if ("UDP".Equals(firewallPolicy.Protocol)) {
                                FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "TCP");
                            }
                            policies.Remove(curPort);
                        } else if ("TCP".Equals(items[1])) {
                            if ("TCP".Equals(firewallPolicy.Protocol)) {
                                policies.Remove(curPort);
                            } else if ("UDP".Equals(firewallPolicy.Protocol)) {
                                // Switching from UDP to TCP: the port leaves policies first so the
                                // cleanup loop below won't touch it, then TCP is added and the UDP
                                // rule deleted.
                                policies.Remove(curPort);
                                FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "TCP");
                                FirewallUtil.NetFwDelPort(Convert.ToInt32(curPort), "UDP");
                            } else {
                                // The existing protocol is neither TCP nor UDP here, such as 所有,
                                // which the cleanup loop treats as both, so only the UDP half is
                                // deleted and TCP stays open.
                                policies.Remove(curPort);
                                FirewallUtil.NetFwDelPort(Convert.ToInt32(curPort), "UDP");
                            }
                        } else {
                            if ("UDP".Equals(firewallPolicy.Protocol)) {
                                policies.Remove(curPort);
                            } else if ("TCP".Equals(firewallPolicy.Protocol)) {
                                policies.Remove(curPort);
                                FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "UDP");
                                FirewallUtil.NetFwDelPort(Convert.ToInt32(curPort), "TCP");
                            } else {
                                policies.Remove(curPort);
                                FirewallUtil.NetFwDelPort(Convert.ToInt32(curPort), "TCP");
                            }
                        }
                    } else {
                        //规则已存在，禁止访问端口，直接删除防火墙规则
                        continue;
                    }
                } else {
                    //防火墙规则不存在
                    if (!"打开".Equals(items[2])) {
                        //禁止访问端口，规则不存在，跳过
                        continue;
                    } else {
                        //添加防火墙规则允许访问端口
                        if ("所有".Equals(items[1])) {
                            // A port with no rule and protocol 所有 gets two separate rules, one per
                            // protocol.
                            FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "UDP");
                            FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, "TCP");
                        } else {
                            FirewallUtil.NetFwAddPorts(ClientConfig.FIREWALL_POLICY_NAME, curPort, items[1]);
                        }
                    }
                }
            }
            // Each port still in policies matched no list entry, so its rules are deleted, both
            // protocols for 所有. Clearing the list with bClean and then saving therefore deletes
            // every rule loaded at startup.
            foreach (KeyValuePair<String, FirewallPolicyInfo> kv in policies) {
                String port = kv.Key;
                String protocol = kv.Value.Protocol;
                if ("所有".Equals(protocol)) {
                    FirewallUtil.NetFwDelPort(Convert.ToInt32(port), "TCP");
                    FirewallUtil.NetFwDelPort(Convert.ToInt32(port), "UDP");
                } else {
                    FirewallUtil.NetFwDelPort(Convert.ToInt32(port), protocol);
                }
            }
            // Reloads so a later save compares against the rules just written; the list box itself
            // is not rebuilt.
            policies = FirewallUtil.ListNetFwPorts(ClientConfig.FIREWALL_POLICY_NAME);
            MessageBox.Show("成功添加端口规则！", "添加端口访问规则结果提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void lCommonPort_Click(object sender, EventArgs e) {
            Process.Start("http://www.norlarix.example/news/2018/22339.html");
        }

        /// <summary>
        /// Checking rbDeny is undone at once and rbAllow rechecked, so bAdd_Click sees openPort as
        /// true and every list entry ends in 打开.
        /// </summary>
        private void rbDeny_CheckedChanged(object sender, EventArgs e) {
            if (rbDeny.Checked) {
                rbDeny.Checked = false;
                rbAllow.Checked = true;
                MessageBox.Show("抱歉，此功能仅限专业版提供；如果您已经购买了标准版，可以在补足差价后升级为专业版即可使用，无需重新安装软件。", "功能限制提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void bAdd_Click(object sender, EventArgs e) {
            bool openPort = rbAllow.Checked;
            String port = tbPolicyPort.Text;
            String protocol = cbPolicyProtocol.Text;
            if (String.IsNullOrWhiteSpace(port)) {
                tbPolicyPort.Focus();
                return;
            }
            if (String.IsNullOrWhiteSpace(protocol)) {
                cbPolicyProtocol.Focus();
                return;
            }
            List<String> lbData = (List<String>)lbPolicies.DataSource;
            // Accepts input like "80,443,5000-5010". A range with a bound that is not numeric
            // is skipped, and the port field gets the focus.
            foreach (String split in port.Split(',')) {
                String[] ports = split.Split('-');
                // A piece without '-' is passed on as typed, with no numeric check or trimming.
                if (ports.Length == 1) {
                    addToListBox(lbData, ports[0], protocol, openPort);
                } else {
                    int start, end;
                    if (!int.TryParse(ports[0], out start) || !int.TryParse(ports[1], out end)) {
                        tbPolicyPort.Focus();
                        continue;
                    }
                    // Reversed bounds are swapped, so "5010-5000" adds the same eleven ports as
                    // "5000-5010".
                    if(start > end) {
                        int temp = start;
                        start = end;
                        end = temp;
                    }
                    for (int i = start; i <= end; i++) {
                        addToListBox(lbData, i.ToString(), protocol, openPort);
                    }
                }
            }
            // The list is edited in place and a List<String> raises no change notifications, so
            // the data source is reset to null and back to make the ListBox redraw.
            lbPolicies.DataSource = null;
            lbPolicies.DataSource = lbData;
        }

        /// <summary>
        /// Keeps each port in the list at most once. Exact duplicates and ports already listed as
        /// 所有 are ignored, while a second protocol for a listed port replaces the entry with its 所有
        /// form. With "80-TCP-打开" listed, adding 80 with UDP sets index 1, adds "80-所有-打开" and
        /// removes "80-TCP-打开".
        /// </summary>
        private void addToListBox(List<String> lbData, String port, String protocol, bool openPort) {
            List<String> existsPorts = new List<String>();
            StringBuilder sb = new StringBuilder();
            existsPorts.Add(sb.Append(port).Append("-").Append("TCP").Append("-").Append("打开").ToString());
            sb.Clear();
            existsPorts.Add(sb.Append(port).Append("-").Append("UDP").Append("-").Append("打开").ToString());
            sb.Clear();
            existsPorts.Add(sb.Append(port).Append("-").Append("所有").Append("-").Append("打开").ToString());
            sb.Clear();
            String newPort = sb.Append(port).Append("-").Append(protocol).Append("-").Append("打开").ToString();
            if (lbData.Contains(newPort) || lbData.Contains(existsPorts[2])) {
                return;
            }
            int index = 0;
            // index is 1 for an existing TCP entry and 2 for UDP, so existsPorts[index - 1] names
            // the entry to replace.
            if (lbData.Contains(existsPorts[0])) {
                index = 1;
            } else if (lbData.Contains(existsPorts[1])) {
                index = 2;
            }
            if (index == 0) {
                lbData.Add(newPort);
                lbData.Sort();
                return;
            }
            lbData.Add(existsPorts[2]);
            lbData.Remove(existsPorts[index - 1]);
            lbData.Sort();
        }

        private void bClean_Click(object sender, EventArgs e) {
            // Replaces the list with an empty one; only a save turns this into rule deletions.
            lbPolicies.DataSource = new List<String>();
        }

        private void bDel_Click(object sender, EventArgs e) {
            int selectedIndex = lbPolicies.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, so the click then does nothing.
            if(selectedIndex >= 0) {
                List<String> lbData = (List<String>)lbPolicies.DataSource;
                lbData.RemoveAt(selectedIndex);
                lbPolicies.DataSource = null;
                lbPolicies.DataSource = lbData;
            }
        }
    }
}
