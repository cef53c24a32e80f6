// Stand-in for the Windows firewall's COM types (NetFwTypeLib), which Mono cannot reach: only the
// members FirewallUtil calls, with the firewall's state kept in this process's memory. The firewall
// starts off, as on a machine where its service has not been started.
using System.Collections;
using System.Collections.Generic;

namespace NetFwTypeLib
{
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        void Add(INetFwOpenPort port);
        void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; set; }
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public class NetFwOpenPort : INetFwOpenPort
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; } = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
        public bool Enabled { get; set; } = true;
    }

    /// <summary>
    /// The firewall manager. Every instance sees the same profile, as every COM instance sees the
    /// one firewall of the machine.
    /// </summary>
    public class NetFwMgr : INetFwMgr, INetFwPolicy, INetFwProfile, INetFwOpenPorts
    {
        private static readonly List<INetFwOpenPort> ports = new List<INetFwOpenPort>();
        private static bool enabled = false;

        public INetFwPolicy LocalPolicy { get { return this; } }
        public INetFwProfile CurrentProfile { get { return this; } }
        public INetFwOpenPorts GloballyOpenPorts { get { return this; } }

        public bool FirewallEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// One rule per port and protocol: adding it again replaces the earlier rule.
        /// </summary>
        public void Add(INetFwOpenPort port)
        {
            lock (ports)
            {
                Remove(port.Port, port.Protocol);
                ports.Add(port);
            }
        }

        public void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol)
        {
            lock (ports)
            {
                ports.RemoveAll(p => p.Port == portNumber && p.Protocol == ipProtocol);
            }
        }

        public IEnumerator GetEnumerator()
        {
            lock (ports)
            {
                return new List<INetFwOpenPort>(ports).GetEnumerator();
            }
        }
    }
}
