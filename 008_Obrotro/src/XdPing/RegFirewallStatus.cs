/*
 * Names a firewall state as Disabled (0) or Enabled (1), with NotDefined as -1.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace XdPing
{
    #region Firewall enums
    enum RegFirewallStatus
    {
        NotDefined = -1,
        Disabled = 0,
        Enabled = 1
    }
    #endregion //Firewall enums
}
