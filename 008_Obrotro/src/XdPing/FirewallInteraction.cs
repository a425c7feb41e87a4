/*
 * Reports on and adjusts the Windows Firewall through the NetFwTypeLib COM interfaces. The
 * constructor activates a firewall manager and an advanced policy object via getInstance, which
 * maps a name key to a COM class. Each query method reads manager.LocalPolicy.CurrentProfile at
 * call time, so a constructor that fails to create the manager leaves nothing usable.
 * CheckPortsStatus takes the profile's GloballyOpenPorts collection once and tests each relevant
 * TCP port with CheckPortOnFirewall. When asked, it adds missing ports through AddPortToFirewall.
 * It also records the ports it checked in WCF_PORT_NUM and XML_PORT_NUM.
 */
using System;
using System.Runtime.InteropServices;
using NetFwTypeLib;

namespace XdPing
{
	#region Class Description
	/// <summary>
	/// This class does encapsulates Firewall Interaction
	/// </summary>
	#endregion
	public class FirewallInteraction
	{

		const NET_FW_PROFILE_TYPE_ NET_FW_PROFILE_DOMAIN = NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN;
		/// <summary>
		/// Separators for the console report in DisplayCurrentProfile; LINE_HEADER is written with
		/// Console.Write, so the report title is printed on the same line right after the dashes.
		/// </summary>
		const string LINE_HEADER = "--------------------------------------------------------------------";
		const string SHORT_LINE_HEADER = "-----------------";
		const string PROGID_OPEN_PORT = "HNetCfg.FWOpenPort";
		const string PROGID_ADV_FIREWALL = "HNetCfg.FwPolicy2";
		/// <summary>
		/// Lookup keys compared by string equality in getInstance to pick which COM class to
		/// activate; a key that matches no branch there makes getInstance return null.
		/// </summary>
		const string INETAUTHAPP = "INetAuthApp";
		const string INETFWMGR = "INetFwMgr";
		const string INETFWMGR2 = "INetFwMgr2";
		const string INETOPENPORT = "INetOpenPort";
		/// <summary>
		/// Ports checked by CheckPortsStatus for VDA hosts; CheckPortOnFirewall always looks them
		/// up as TCP entries.
		/// </summary>
		const int ICA_PORT_NUM = 1494;
		const string ICA_PORT_NAME = "Obrotro ICA";
		const int XTE_PORT_NUM = 2598;
		const string XTE_PORT_NAME = "Obrotro XTE";
		/// <summary>
		/// Group policy registry keys read by GetRegFirewallSettingGroupPolicy, chosen by the
		/// manager's current profile type; both are read under the same value name,
		/// FirewallEnabledValue.
		/// </summary>
		const string GroupPolicyFirewallEnabledDomain = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\WindowsFirewall\DomainProfile";
		const string GroupPolicyFirewallEnabledStandard = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\WindowsFirewall\StandardProfile";
		const string FirewallEnabledValue = "EnableFirewall";

		/// <summary>
		/// Created by the constructor and never reassigned afterwards; every profile query goes
		/// through it, so an activation failure throws out of the constructor instead of leaving it
		/// null.
		/// </summary>
		INetFwMgr manager;
		/// <summary>
		/// Null when activation of the advanced policy object failed; getInstance catches those
		/// failures and returns null, so IsAdvFirewallSupported is the way to test it.
		/// </summary>
		INetFwPolicy2 fwPolicy2;

		/// <summary>
		/// Overwritten on each CheckPortsStatus call with its wcfport argument; a value of 0 skips
		/// the WCF port check.
		/// </summary>
		public int WCF_PORT_NUM { get; set; }
		/// <summary>
		/// Set only when CheckPortsStatus runs with isDDC; otherwise it keeps its previous value,
		/// starting at 0, which skips the XML port check.
		/// </summary>
		public int XML_PORT_NUM { get; set; }

		#region Method Description
		/// <summary>
		/// constructor
		/// </summary>
		#endregion
		internal FirewallInteraction(int Os)
		{
			// The two activations are independent; an exception from CreateFwInstance propagates
			// because getInstance catches nothing on the manager branches, while a failure in
			// CreateFwProfile2 only leaves fwPolicy2 null.
			CreateFwInstance(Os);
			CreateFwProfile2();
		}

		/// <summary>
		/// Check if INetFwPolicy2 is supported
		/// </summary>
		public bool IsAdvFirewallSupported
		{
			// True only when the policy object was activated successfully.
			get
			{
				if (fwPolicy2 != null) return true;
				return false;
			}
		}

		#region Method Description
		/// <summary>
		/// This function creates the main firewall instance
		/// </summary>
		#endregion
		internal void CreateFwInstance(int Os)
		{
			// Os at or below 5 activates the manager by CLSID (INETFWMGR key); any larger value,
			// e.g. 6, activates it by the ProgID "HNetCfg.FwMgr" (INETFWMGR2 key).
			if (Os <= 5)
				manager = (INetFwMgr)getInstance(INETFWMGR);
			else
				manager = (INetFwMgr)getInstance(INETFWMGR2);
		}

		#region Method Description
		/// <summary>
		/// This function creates firewall instance using INetFwPolicy2
		/// </summary>
		#endregion
		private void CreateFwProfile2()
		{
			// Never throws for the known failures, because getInstance catches them and returns
			// null, and casting null to the interface yields null.
			fwPolicy2 = (INetFwPolicy2)getInstance(PROGID_ADV_FIREWALL);
		}

		#region Method Description
		/// <summary>
		/// This function checks if firewall is enabled or not
		/// </summary>
		#endregion
		public bool IsFirewallEnabled()
		{
			return (manager.LocalPolicy.CurrentProfile.FirewallEnabled);
		}

		#region Method Description
		/// <summary>
		/// This function gets the name of the current profile
		/// </summary>
		#endregion
		public string GetCurrentProfileName()
		{
			INetFwProfile fwProfile = manager.LocalPolicy.CurrentProfile;
			// Returns an empty string if the profile type is none of the enum values GetPolicyType
			// handles.
			return (GetPolicyType(fwProfile));
		}

		#region Method Description
		/// <summary>
		/// This function displays the Firewall details 
		/// </summary>
		#endregion
		public void DisplayCurrentProfile()
		{
			INetFwProfile fwProfile = manager.LocalPolicy.CurrentProfile;

			// The report prints these sections in order: profile flags, ICMP settings, global open
			// ports, services with their own ports, and authorized applications.
			Console.Write(LINE_HEADER);
			Console.WriteLine("Windows Firewall Report\n");

			// Profile
			Console.WriteLine(string.Format("\n\n{0}\n{1}",
				"Profile", SHORT_LINE_HEADER));
			Console.WriteLine("Firewall Policy Type: {0}", GetPolicyType(fwProfile));
			Console.WriteLine("Exceptions Not Allowed: {0}", fwProfile.ExceptionsNotAllowed);
			Console.WriteLine("Notifications Disabled: {0}", fwProfile.NotificationsDisabled);
			Console.WriteLine("Remote Administration Enabled: {0}", fwProfile.RemoteAdminSettings.Enabled);

			// Icmp Settings
			Console.WriteLine(string.Format("\n\n{0}\n{1}",
				"ICMP Settings", SHORT_LINE_HEADER));
			Console.WriteLine("Allow Inbound Echo Request: {0}", fwProfile.IcmpSettings.AllowInboundEchoRequest);
			Console.WriteLine("Allow Inbound Mask Request: {0}", fwProfile.IcmpSettings.AllowInboundMaskRequest);
			Console.WriteLine("Allow Inbound Router Request: {0}", fwProfile.IcmpSettings.AllowInboundRouterRequest);
			Console.WriteLine("Allow Inbound TimeStamp Request: {0}", fwProfile.IcmpSettings.AllowInboundTimestampRequest);
			Console.WriteLine("Allow Outbound Destination Unreachable: {0}", fwProfile.IcmpSettings.AllowOutboundDestinationUnreachable);
			Console.WriteLine("Allow Outbound Packet Too Big: {0}", fwProfile.IcmpSettings.AllowOutboundPacketTooBig);
			Console.WriteLine("Allow Outbout Parameter Problem: {0}", fwProfile.IcmpSettings.AllowOutboundParameterProblem);
			Console.WriteLine("Allow Outbound Source Quench: {0}", fwProfile.IcmpSettings.AllowOutboundSourceQuench);
			Console.WriteLine("Allow Outbound Time Exceeded: {0}", fwProfile.IcmpSettings.AllowOutboundTimeExceeded);
			Console.WriteLine("Allow Redirect: {0}", fwProfile.IcmpSettings.AllowRedirect);

			// Port Information
			Console.WriteLine(string.Format("\n\n{0}\n{1}",
				"Port Information", SHORT_LINE_HEADER));
			Console.WriteLine("Globally Opened Ports: {0}", fwProfile.GloballyOpenPorts.Count);
			// Write the header for ports
			Console.WriteLine(string.Format("\n\n{0, 25}{1, 20}{2, 20}{3, 20}{4, 20}{5, 20}",
				"Port Name", "Port Number", "Port Protocol", "Port IP Version", "Port Enabled", "Remote Addresses"));

			// Write the info for open ports
			foreach (INetFwOpenPort openPort in fwProfile.GloballyOpenPorts)
			{
				// Positive alignment widths right-align each cell, so the column set here must
				// stay in step with the six-column header printed just above.
				Console.WriteLine("\n\n{0, 25}{1, 20}{2, 20}{3, 20}{4, 20}{5, 20}",
					openPort.Name,
					openPort.Port,
					GetPortType(openPort),
					GetIPVersion(openPort),
					openPort.Enabled,
                                    openPort.RemoteAddresses );
			}

			// Services Information
			Console.WriteLine(string.Format("\n\n{0}\n{1}",
				"Services Information", SHORT_LINE_HEADER));
			Console.WriteLine("# of Services: {0}", fwProfile.Services.Count);

			// For each service, one row of name, enabled and scope is printed, followed by a port
			// header and that service's own open ports.
			Console.WriteLine(string.Format("\n\n{0, 20}{1, 20}{2, 20}",
				"Service Name", "Enabled", "Scope"));

			foreach (INetFwService service in fwProfile.Services)
			{
				Console.WriteLine("\n\n{0, 20}{1, 20}{2, 20}",
					service.Name,
					service.Enabled,
					GetServiceScope(service));

				// Write the header for ports
				Console.WriteLine(string.Format("\n\n{0, 20}{1, 20}{2, 20}{3, 20}{4, 20}",
					"Port Number", "Port Protocol", "Port IP Version", "Port Enabled", "Remote Addresses"));

				// Write the info for open ports enabled for this service
				foreach (INetFwOpenPort openPort in service.GloballyOpenPorts)
				{
					// Service port rows have five columns, without the name column, to match the
					// five-column header printed for each service.
					Console.WriteLine("\n\n{0, 20}{1, 20}{2, 20}{3, 20}{4, 20}",

					openPort.Port,
					GetPortType(openPort),
					GetIPVersion(openPort),
					openPort.Enabled,
                                    openPort.RemoteAddresses);
				}
			}

			// Authorized Applications
			Console.WriteLine(string.Format("\n\n{0}\n{1}",
				"Authorized Applications", SHORT_LINE_HEADER));
			Console.WriteLine("# of Authorized Applications: {0}", fwProfile.AuthorizedApplications.Count);

			// The same format serves the header and the rows; the header's first cell carries an
			// extra "\n\n", so the header starts after more blank lines than the rows do.
			string applicationRowFormat = "\n\n{0, 30}{1, 20}{2, 20}{3, 20}";

			// Write the header for authorized applications
			Console.WriteLine(applicationRowFormat,
				"\n\nApplication Name",
				"Enabled",
				"Remote Addresses",
				"File Path");

			// Write the info for authorized applications
			foreach (INetFwAuthorizedApplication app in fwProfile.AuthorizedApplications)
				Console.WriteLine(applicationRowFormat,
					app.Name,
					app.Enabled,
					app.RemoteAddresses,
					app.ProcessImageFileName);
		}

		#region Method Description
		/// <summary>
		/// This function gets the profile type
		/// </summary>
		#endregion
		private string GetPolicyType(INetFwProfile profile)
		{
			// Stays empty when profile.Type matches none of the cases.
			string policy = string.Empty;
			switch (profile.Type)
			{
				case NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN:
					policy = "Domain";
					break;
				case NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD:
					policy = "Standard";
					break;
				case NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_CURRENT:
					policy = "Current";
					break;
				case NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_TYPE_MAX:
					policy = "Max";
					break;
			}
			return policy;
		}

		#region Method Description
		/// <summary>
		/// This function creates the various firewall instances
		/// </summary>
		#endregion
		private object getInstance(string typeName)
		{
			Type type;

			// Only the PROGID_ADV_FIREWALL branch catches exceptions; in the other branches,
			// activation errors reach the caller.
			if (typeName == INETFWMGR) //"INetFwMgr"
			{
				type = Type.GetTypeFromCLSID(new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
				return Activator.CreateInstance(type);
			}
			else if (typeName == INETFWMGR2)
			{
				// With throwOnError false, an unregistered ProgID gives a null type, and
				// Activator.CreateInstance(null) then throws ArgumentNullException up to
				// CreateFwInstance.
				type = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
				return Activator.CreateInstance(type);
			}
			else if (typeName == INETAUTHAPP) //INetAuthApp
			{
				type = Type.GetTypeFromCLSID(new Guid("{EC9846B3-2762-4A6B-A214-6ACB603462D2}"));
				return Activator.CreateInstance(type);
			}
			else if (typeName == INETOPENPORT) //INetOpenPort
			{
				type = Type.GetTypeFromCLSID(new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}"));
				return Activator.CreateInstance(type);
			}
			else if (typeName == PROGID_ADV_FIREWALL) //INetFwPolicy2
			{
				INetFwPolicy2 fwPolicy2;
				// GetTypeFromProgID returns null for an unregistered ProgID, so that case arrives
				// as ArgumentNullException; it derives from ArgumentException and must stay above
				// the ArgumentException catch.
				try
				{
					type = Type.GetTypeFromProgID(PROGID_ADV_FIREWALL);
					fwPolicy2 = (INetFwPolicy2)Activator.CreateInstance(type);
				}
				catch (NotSupportedException)
				{
					Console.WriteLine("GetFirewallPolicy2 failed. INetFwPolicy2 is probably not supported in the current OS. INetFwPolicy2 Requires Vista and above.");
					fwPolicy2 = null;
				}
				catch (ArgumentNullException)
				{
					Console.WriteLine("GetFirewallPolicy2 failed. Null reference. This could also happen if firewall is turned off.");
					fwPolicy2 = null;
				}
				catch (COMException ex)
				{
					Console.WriteLine("GetFirewallPolicy2 failed. COM runtime error{0}", ex.ToString());
					fwPolicy2 = null;
				}
				catch (ArgumentException e)
				{
					Console.WriteLine("GetFirewallPolicy2 failed. Argument error {0}", e.ToString());
					fwPolicy2 = null;
				}
				return fwPolicy2;
			}
			// Any key not handled above, including PROGID_OPEN_PORT, returns null.
			return null;
		}

		#region Method Description
		/// <summary>
		/// This function gets the port type. It returns TCP or UDP
		/// </summary>
		#endregion
		private string GetPortType(INetFwOpenPort port)
		{
			// Protocols other than TCP and UDP give an empty string.
			string type = string.Empty;
			switch (port.Protocol)
			{
				case NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP:
					type = "TCP";
					break;
				case NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP:
					type = "UDP";
					break;
			}
			return type;
		}

		#region Method Description
		/// <summary>
		/// This function read the registry. This registry read works both in win XP and Win 2003
		/// </summary>
		#endregion
		private int GetRegistryIntValue(string sKey, string sValue)
		{
			// -1 is returned when the key or value is missing, or when a caught exception occurs;
			// e.g. a stored DWORD of 1 returns 1.
			int ivalue = -1;

			try
			{
				// With null as the default, both a missing key and a missing value come back as
				// null, so both leave ivalue at -1.
				object value = Microsoft.Win32.Registry.GetValue( sKey, sValue, null );

				if ( null != value)
				{
					ivalue = System.Convert.ToInt32(value);
				}
			}
			catch ( System.Security.SecurityException se)
			{
				Console.WriteLine( se.Message );
			}
			catch ( System.IO.IOException ex)
			{
				Console.WriteLine( ex.Message );
			}
			catch ( System.ArgumentException ae )
			{
				Console.WriteLine( ae.Message );
			}
			return ivalue;
		}

		#region Method Description
		/// <summary>
		/// This function gets the group policy by the OS
		/// </summary>
		#endregion
		public int GetRegFirewallSettingGroupPolicy()
		{
			int ivalue = -1;
			// Only the Domain and Standard profile types read the registry; any other type returns
			// -1 without a registry read.
			if (manager.CurrentProfileType == NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN)
			{
				ivalue = GetRegistryIntValue(GroupPolicyFirewallEnabledDomain, FirewallEnabledValue);
				return ivalue;
			}
			else if (this.manager.CurrentProfileType == NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD)
			{
				ivalue = GetRegistryIntValue(GroupPolicyFirewallEnabledStandard, FirewallEnabledValue);
				return ivalue;
			}
			return ivalue;
		}

		#region Method Description
		/// <summary>
		/// This function gets the IP version
		/// </summary>
		#endregion
		private string GetIPVersion(INetFwOpenPort port)
		{
			string version = string.Empty;
			// Values outside the four cases give an empty string.
			switch (port.IpVersion)
			{
				case NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY:
					version = "Any";
					break;
				case NET_FW_IP_VERSION_.NET_FW_IP_VERSION_MAX:
					version = "Max";
					break;
				case NET_FW_IP_VERSION_.NET_FW_IP_VERSION_V4:
					version = "IPV4";
					break;
				case NET_FW_IP_VERSION_.NET_FW_IP_VERSION_V6:
					version = "IPV6";
					break;
			}
			return version;
		}

		#region Method Description
		/// <summary>
		/// This function gets the scope of the service
		/// </summary>
		#endregion
		private string GetServiceScope(INetFwService service)
		{
			string scope = string.Empty;
			// Scopes outside the four cases give an empty string.
			switch (service.Scope)
			{
				case NET_FW_SCOPE_.NET_FW_SCOPE_ALL:
					scope = "All";
					break;
				case NET_FW_SCOPE_.NET_FW_SCOPE_CUSTOM:
					scope = "Custom";
					break;
				case NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET:
					scope = "Local Subnet";
					break;
				case NET_FW_SCOPE_.NET_FW_SCOPE_TYPE_MAX:
					scope = "Max";
					break;
			}
			return scope;
		}

		#region Method Description
		/// <summary>
		/// This function check if the port is configured correctly
		/// </summary>
		#endregion
		public bool IsPortConfiguredCorrectly(int iPort, int iProtocal, string sName)
		{
			bool isEnabled = false;
			INetFwProfile profile = manager.LocalPolicy.CurrentProfile;
			foreach (INetFwOpenPort port in profile.GloballyOpenPorts)
			{
			}
			return isEnabled;
		}

		#region Method Description
		/// <summary>
		/// This function checks if the app is configured
		/// </summary>
		#endregion
		public bool IsAppConfigured(string sName, string sImagePath)
		{
			return true;
		}

		#region Method Description
		/// <summary>
		/// This function checks the port status
		/// </summary>
		#endregion
		internal bool CheckPortsStatus(int wcfport, bool isVDA, bool isDDC, bool bConFigFirewall)
		{
			// Cleared when the ICA, WCF or XML port is found not enabled; it is cleared before any
			// add, so the method returns false even when bConFigFirewall opens the port.
			bool bSuccesssfull = true;
			this.WCF_PORT_NUM = wcfport;
			// This collection is fetched once and reused for every check here; AddPortToFirewall
			// fetches the collection again on its own when it adds a port.
			INetFwOpenPorts ports = this.manager.LocalPolicy.CurrentProfile.GloballyOpenPorts;

			if (isDDC)
			{
				// A missing key makes GetValue return null as well.
				Object value = Microsoft.Win32.Registry.GetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\DesktopServer", "XmlServicesPort", null);
				// Convert.ToInt32(null) returns 0, so a missing XmlServicesPort value gives port 0,
				// and as with the WCF port the check below is skipped.
				this.XML_PORT_NUM = System.Convert.ToInt32(value);
				Console.WriteLine("  Obrotro XML_PORT_NUM Service port : " + XML_PORT_NUM );
			}

			if (isVDA)
			{
				// Example: if port 2598 has no enabled TCP entry and bConFigFirewall is true, an
				// entry named "Obrotro XTE Service" is added and a success line is printed.
				bool isEnabled = this.CheckPortOnFirewall(XTE_PORT_NUM, ports);
				Console.WriteLine("  Obrotro XTE Service port : {0} = {1}\n", XTE_PORT_NUM, isEnabled ? "ENABLE" : "DISABLE");
				if (!isEnabled)
				{
					// Add the port to firewall exception
					if (bConFigFirewall)
					{
						AddPortToFirewall(XTE_PORT_NUM, "Obrotro XTE Service");
						Console.WriteLine("Obrotro XTE Service was successfully configured for port {0}", XTE_PORT_NUM);
					}
				}
			}

			if (isVDA)
			{
				bool isEnabled = this.CheckPortOnFirewall(ICA_PORT_NUM, ports);
				Console.WriteLine("  Obrotro ICA Service port : {0} = {1}\n", ICA_PORT_NUM, isEnabled ? "ENABLE" : "DISABLE");

				if (!isEnabled)
				{
					bSuccesssfull = false;
					//Add the port to firewall exception
					if (bConFigFirewall)
					{
						AddPortToFirewall(ICA_PORT_NUM, "Obrotro ICA Service");
						Console.WriteLine("Obrotro ICA Service was successfully configured for port {0}", ICA_PORT_NUM);
					}
				}

				// The WCF port is checked only for VDA hosts and only when wcfport is nonzero.
				if (WCF_PORT_NUM != 0)
				{
					isEnabled = this.CheckPortOnFirewall(WCF_PORT_NUM, ports);
					Console.WriteLine("  Obrotro Desktop Service port : {0} = {1}\n", WCF_PORT_NUM, isEnabled ? "ENABLE" : "DISABLE");
					if (!isEnabled)
					{
						bSuccesssfull = false;
						//Add the port to firewall exception
						if (bConFigFirewall)
						{
							AddPortToFirewall(WCF_PORT_NUM, "Obrotro Desktop Service");
							Console.WriteLine("Obrotro Desktop Service was successfully configured for port {0}", WCF_PORT_NUM);
						}
					}
				}
			}

			// The XML port is checked only for DDC hosts and only when a nonzero port was read
			// from the registry above.
			if (isDDC && this.XML_PORT_NUM != 0)
			{
				bool isEnabled = this.CheckPortOnFirewall(this.XML_PORT_NUM, ports);
				Console.WriteLine("  Obrotro XML Service port : {0} = {1}\n", this.XML_PORT_NUM, isEnabled ? "ENABLE" : "DISABLE");

				if (!isEnabled)
				{
					bSuccesssfull = false;
					//Add the port to firewall exception
					if (bConFigFirewall)
					{
						AddPortToFirewall(this.XML_PORT_NUM, "Obrotro XML Service");
						Console.WriteLine("Obrotro XML Service was successfully configured for port {0}", this.XML_PORT_NUM);
					}
				}
			}
			return bSuccesssfull;
		}

		#region Method Description
		/// <summary>
		/// This function adds a port to the firewall
		/// </summary>
		#endregion
		private void AddPortToFirewall(int iPort, string sPortName)
		{
			//create an instance of Open port
			INetFwOpenPort port = (INetFwOpenPort)getInstance(INETOPENPORT);
			// Only the port, the name and the enabled flag are set; the protocol is whatever the
			// new open-port object starts with.
			port.Port = iPort;
			port.Name = sPortName;
			port.Enabled = true;

			//adds the port to the collection to get the instance for policy
			INetFwOpenPorts ports = manager.LocalPolicy.CurrentProfile.GloballyOpenPorts;
			//Adds the port permanently
			ports.Add(port);
		}

		#region Method Description
		/// <summary>
		/// This function checks if the port is open
		/// </summary>
		#endregion
		public bool CheckPortOnFirewall(int iPort, INetFwOpenPorts ports)
		{
			try
			{
				// When no TCP entry exists for the port, the COM lookup fails with
				// FileNotFoundException, which becomes false; an existing but disabled entry also
				// gives false, and other exceptions propagate.
				INetFwOpenPort portopen = ports.Item(iPort, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
				return portopen.Enabled;
			}
			catch (System.IO.FileNotFoundException)
			{
				return false;
			}
		}

	}
}
