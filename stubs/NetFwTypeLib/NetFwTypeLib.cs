// Stand-in for NetFwTypeLib, the interop assembly of Windows' firewall COM library (hnetcfg.dll),
// whose objects can't be activated here. Only the interfaces, enums and members that
// XdPing's FirewallInteraction uses; the enum values are those of the library. Instances come only
// from COM activation in FirewallInteraction.getInstance, so nothing here implements them.
using System.Collections;

namespace NetFwTypeLib
{
    public enum NET_FW_PROFILE_TYPE_ { NET_FW_PROFILE_DOMAIN = 0, NET_FW_PROFILE_STANDARD = 1, NET_FW_PROFILE_CURRENT = 2, NET_FW_PROFILE_TYPE_MAX = 3 }

    /// <summary>
    /// The library also defines NET_FW_IP_PROTOCOL_ANY, which this stub leaves out.
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17 }

    public enum NET_FW_IP_VERSION_ { NET_FW_IP_VERSION_V4 = 0, NET_FW_IP_VERSION_V6 = 1, NET_FW_IP_VERSION_ANY = 2, NET_FW_IP_VERSION_MAX = 3 }

    public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL = 0, NET_FW_SCOPE_LOCAL_SUBNET = 1, NET_FW_SCOPE_CUSTOM = 2, NET_FW_SCOPE_TYPE_MAX = 3 }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
        NET_FW_PROFILE_TYPE_ CurrentProfileType { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    /// <summary>
    /// Empty in this stub, whereas the library's INetFwPolicy2 exposes the firewall's per-profile
    /// settings and rules.
    /// </summary>
    public interface INetFwPolicy2
    {
    }

    public interface INetFwProfile
    {
        NET_FW_PROFILE_TYPE_ Type { get; }
        bool FirewallEnabled { get; }
        bool ExceptionsNotAllowed { get; }
        bool NotificationsDisabled { get; }
        INetFwRemoteAdminSettings RemoteAdminSettings { get; }
        INetFwIcmpSettings IcmpSettings { get; }
        INetFwOpenPorts GloballyOpenPorts { get; }
        INetFwServices Services { get; }
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    public interface INetFwRemoteAdminSettings
    {
        bool Enabled { get; }
    }

    public interface INetFwIcmpSettings
    {
        bool AllowInboundEchoRequest { get; }
        bool AllowInboundMaskRequest { get; }
        bool AllowInboundRouterRequest { get; }
        bool AllowInboundTimestampRequest { get; }
        bool AllowOutboundDestinationUnreachable { get; }
        bool AllowOutboundPacketTooBig { get; }
        bool AllowOutboundParameterProblem { get; }
        bool AllowOutboundSourceQuench { get; }
        bool AllowOutboundTimeExceeded { get; }
        bool AllowRedirect { get; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        int Count { get; }
        void Add(INetFwOpenPort Port);
        INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        bool Enabled { get; set; }
        /// <summary>
        /// Read-only here, while the library's open port also lets Protocol, IpVersion and
        /// RemoteAddresses be set.
        /// </summary>
        NET_FW_IP_PROTOCOL_ Protocol { get; }
        NET_FW_IP_VERSION_ IpVersion { get; }
        string RemoteAddresses { get; }
    }

    public interface INetFwServices : IEnumerable
    {
        int Count { get; }
    }

    public interface INetFwService
    {
        string Name { get; }
        bool Enabled { get; }
        NET_FW_SCOPE_ Scope { get; }
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwAuthorizedApplications : IEnumerable
    {
        int Count { get; }
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { get; }
        bool Enabled { get; }
        string RemoteAddresses { get; }
        string ProcessImageFileName { get; }
    }
}
