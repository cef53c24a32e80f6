/*
 * Reads and changes the Windows Firewall through the NetFwTypeLib COM interfaces. Every method
 * fetches the current profile afresh from a new NetFwMgr and works on its enabled flag or its
 * globally open ports. Ports are grouped by rule name, and protocols travel as the strings "TCP",
 * "UDP" or "所有".
 */
using System;
using System.Collections.Generic;
using NetFwTypeLib;

namespace backup.client
{
    /// <summary>
    /// 防火墙端口规则
    /// </summary>
    public class FirewallPolicyInfo
    {
        /// <summary>
        /// TCP、UDP 或 所有
        /// </summary>
        public String Protocol { get; set; }
    }

    /// <summary>
    /// Windows 防火墙操作（NetFwTypeLib）
    /// </summary>
    public class FirewallUtil
    {
        private static INetFwProfile CurrentProfile()
        {
            INetFwMgr mgr = new NetFwMgr();
            return mgr.LocalPolicy.CurrentProfile;
        }

        /// <summary>
        /// Only the exact string "UDP" maps to UDP; every other value, including "所有" or null, maps
        /// to TCP.
        /// </summary>
        private static NET_FW_IP_PROTOCOL_ ToProtocol(String protocol)
        {
            return "UDP".Equals(protocol) ? NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP : NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
        }

        public static bool IsFirewallOpenned()
        {
            return CurrentProfile().FirewallEnabled;
        }

        public static void StartFirewall()
        {
            CurrentProfile().FirewallEnabled = true;
        }

        /// <summary>
        /// 指定规则名称的开放端口，端口号到规则；同一端口的 TCP 与 UDP 合为“所有”
        /// </summary>
        public static Dictionary<String, FirewallPolicyInfo> ListNetFwPorts(String ruleName)
        {
            Dictionary<String, FirewallPolicyInfo> policies = new Dictionary<String, FirewallPolicyInfo>();
            foreach (INetFwOpenPort port in CurrentProfile().GloballyOpenPorts)
            {
                if (!ruleName.Equals(port.Name))
                {
                    continue;
                }
                String protocol = port.Protocol == NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP ? "UDP" : "TCP";
                FirewallPolicyInfo policy;
                // Ports are keyed by their number as a string. A second entry for the same port
                // with the other protocol turns the stored value into 所有, so 8080/TCP followed by
                // 8080/UDP gives one entry "8080" with 所有.
                if (!policies.TryGetValue(port.Port.ToString(), out policy))
                {
                    policies[port.Port.ToString()] = new FirewallPolicyInfo() { Protocol = protocol };
                }
                else if (!protocol.Equals(policy.Protocol))
                {
                    policy.Protocol = "所有";
                }
            }
            return policies;
        }

        public static void NetFwAddPorts(String ruleName, String port, String protocol)
        {
            INetFwOpenPort openPort = new NetFwOpenPort();
            openPort.Name = ruleName;
            // Convert.ToInt32 throws on a port string that is not a whole number, before anything
            // is added.
            openPort.Port = Convert.ToInt32(port);
            openPort.Protocol = ToProtocol(protocol);
            openPort.Enabled = true;
            CurrentProfile().GloballyOpenPorts.Add(openPort);
        }

        public static void NetFwDelPort(int port, String protocol)
        {
            // Removal matches by port and protocol only, not by rule name.
            CurrentProfile().GloballyOpenPorts.Remove(port, ToProtocol(protocol));
        }
    }
}
