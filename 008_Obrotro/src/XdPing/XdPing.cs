/*
 * Runs a console diagnostic of a controller or workstation-agent machine. Main parses the options
 * into static flags, DisplayLocalOutput checks the local machine's identity, user, clock,
 * adapters, role services, WCF endpoints, DNS, sessions, event log and firewall, and
 * QuerySpecifiedHosts then probes named hosts over HTTP. Findings are printed with a coloured
 * [OK], [WARNING] or [ERROR] tag, and many are also queued through AddToSummary for the closing
 * summary and the optional CSV file. The checks share static state and must run in order:
 * ShowMachine sets the platform, domain name and membership flag that later checks read, ShowNICs
 * fills the address-to-adapter map the probes use, ShowEndpoints sets the version code that
 * ShowServices and ShowFarm branch on, and SetWcfPort settles the port before the firewall, farm
 * and host checks use it.
 */
namespace XdPing {

#region includes

using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Diagnostics;
using System.Configuration;
using System.ServiceModel.Configuration;
using System.ServiceModel;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Security;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Obrotro.Cds.ADSupport;
using Microsoft.Win32;
using Microsoft.VisualBasic.Devices;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;
using System.Text.RegularExpressions;

#endregion


   /// <summary>
   /// XdPing
   /// 
   /// Purpose:
   /// Basic diagnostic tool for XenDesktop to verify Network and AD configuration.
   /// </summary>

   [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
   [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]

   public class XdPing
   {
      #region Private Constants
      /// <summary>
      /// Version codes are major*10+minor of the service executable's file version, as
      /// ShowEndpoints computes it, so 7.0 gives 70. The service lists and farm lookups compare
      /// XDVersion against these with &lt;=, so each one acts as the upper bound of a range.
      /// </summary>
      private const int VERSIONXD40 = 40;
      private const int VERSIONXD50 = 50;
      private const int VERSIONXD55 = 56;
      private const int VERSIONXD70 = 70;

      private const int MaxStringContentLength = 131072;
      private const int ERRORCOUNT = 40;

      /// <summary>
      /// Severity levels stored with each summary entry by AddToSummary. DisplayDifferenceOutput
      /// returns one of the first three, so its result can be passed straight back as a level.
      /// </summary>
      private const int DISPLAY_ERROR_TYPE_NONE = 0;
      private const int DISPLAY_ERROR_TYPE_WARNING = 1;
      private const int DISPLAY_ERROR_TYPE_ERROR = 2;
      private const int DISPLAY_ERROR_TYPE_IMPORTANT = 3;

      /// <summary>
      /// EventLog appends to this prefix a timestamp from one hour ago converted to UTC and a
      /// closing quote, then exactly one of the three event-code clauses below, chosen by the
      /// detected role.
      /// </summary>
      private const string WMIEVENTQUERY = "Select * from Win32_NTLogEvent Where (Logfile = 'Application') AND TimeGenerated >= '";
      private const string VDAERRORSPART = " AND (EventCode = 1200 OR EventCode = 1202 OR EventCode = 1022 OR EventCode = 1207 OR EventCode = 1208 OR EventCode = 1211 OR EventCode = 1215 OR EventCode = 1217 OR EventCode = 1219 OR EventCode = 1221 OR EventCode = 1223)";
      private const string DDCERRORPART = " AND (EventCode = 1100 OR EventCode = 1102 OR EventCode = 1111 OR EventCode = 1112 OR EventCode = 1113 OR EventCode = 1117 OR EventCode = 1118 OR EventCode = 1119 OR EventCode = 1122 OR EventCode = 1123 OR EventCode = 1124 OR EventCode = 1125 OR EventCode = 1190 OR EventCode = 1001 OR EventCode = 1002 OR EventCode = 1003 OR EventCode = 1004 OR EventCode = 1005 OR EventCode = 1007 OR EventCode = 1008 OR EventCode = 1009 OR EventCode = 1010 OR EventCode = 1012 OR EventCode = 1500 OR EventCode = 1501 OR EventCode = 1502 OR EventCode = 1053 OR EventCode = 1504 OR EventCode = 1505 OR EventCode = 1506 OR EventCode = 1507 OR EventCode = 1508 OR EventCode = 1)";
      private const string CLIENTERRORPART = " AND (EventCode = 1000 OR EventCode = 1001 )";

      //===========================================
      // Registery key(for VDA 4.0)
      //===========================================
      private const string PERSONALITY_INI_FILE_SPEC = "c:\\personality.ini";
      /// <summary>
      /// The same name is read from the [VdaData] section of the INI file above and, as a registry
      /// value, by ShowVDAListOfDDC.
      /// </summary>
      private const string LIST_OF_DDCS_MEMBER = "ListOfDDCs";
      private const string VDA_DATA_SECTION = "VdaData";

      /// <summary>
      /// ShowMachine compares the trimmed ArgumentException message with this exact text to tell a
      /// broken domain trust apart from other translation failures. Because the match is on message
      /// text, any other wording falls through to the generic warning.
      /// </summary>
      private const String TRUST_FAILURE = "The trust relationship between this workstation and the primary domain failed.";
      #endregion


      #region Private Variables

      /// <summary>
      /// Result of GetPlatform. Unknown leaves both bisX86 and bisX64 false, so the registry reads
      /// in SetWcfPort, findFarmGuid and ShowVDAListOfDDC skip every key.
      /// </summary>
      enum Platform { X86, X64, Unknown };

      /// <summary>
      /// Role flags set by ShowGeneralOutput. They select the event codes, the service lists, the
      /// firewall rule check and which kind of remote host QuerySpecifiedHosts assumes.
      /// </summary>
      private static bool bisController = false;
      private static bool bisVDA = false;
      private static bool bisServerOS = false;
      /// <summary>
      /// Set by ShowMachine from GetPlatform, with at most one of them true. They choose between
      /// the plain registry paths and the Wow6432Node paths.
      /// </summary>
      private static bool bisX86 = false;
      private static bool bisX64 = false;
      /// <summary>
      /// Option flags set only by CheckParameters. When Main gets no arguments it skips parsing and
      /// all of them stay false.
      /// </summary>
      private static bool bCheckAllDCTime = false;
      private static bool bHelp = false;
      private static bool bHosts = false;
      private static bool bMembership = false;
      private static bool bFirewall = false;
      private static bool bListEventLogs = false;
      private static bool bConFigFirewall = false;
      private static bool bSummCSV = false;
      /// <summary>
      /// Appended to bare host names and passed to the firewall rule check. SetWcfPort may replace
      /// the default 80 from the agent's registry before ShowWindowsFirewall, ShowFarm and
      /// QuerySpecifiedHosts read it.
      /// </summary>
      private static Int32 wcfPort = 80;
      /// <summary>
      /// Overwritten by every ShowEndpoints call that finds its service. Until one does, the oldest
      /// code path is taken.
      /// </summary>
      private static Int32 XDVersion = VERSIONXD40;
      /// <summary>
      /// Set by ShowServices when the OS firewall service exists but is not running.
      /// ShowWindowsFirewall then prints the saved display name and skips its checks.
      /// </summary>
      private static bool isFirewallDisabled = false;
      private static string sFirewallServicename = "";

      /// <summary>
      /// Created in Main before anything else runs, and AddToSummary throws while it is still null.
      /// Entries keep insertion order, which both ShowSummary and the CSV export follow.
      /// </summary>
      private static List<DisplayError> sErrors;

      private static OperatingSystem Os;

      /// <summary>
      /// Domain or workgroup name read from WMI by ShowMachine. ShowTime uses it as the target of
      /// the time-of-day query, so ShowMachine must run first.
      /// </summary>
      private static String m_computerDomain = null;

      /// <summary>
      /// Maps each local unicast address to its adapter. ShowAddresses fills it and
      /// LocalEndPointToNIC reads it to name the adapter a probe connection left from. When an
      /// address appears twice, the adapter enumerated last is kept.
      /// </summary>
      private static Dictionary<IPAddress, NetworkInterface> IPtoNIC = new Dictionary<IPAddress, NetworkInterface>();

      #endregion


      /// <summary>
      /// Managed mirror of the native SYSTEM_INFO layout for GetNativeSystemInfo, so field order
      /// and sizes must match. IntPtr and UIntPtr keep the pointer-sized fields correct in both
      /// 32-bit and 64-bit processes. Only wProcessorArchitecture is read.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      internal struct SYSTEM_INFO
      {
         public ushort wProcessorArchitecture;
         public ushort wReserved;
         public uint dwPageSize;
         public IntPtr lpMinimumApplicationAddress;
         public IntPtr lpMaximumApplicationAddress;
         public UIntPtr dwActiveProcessorMask;
         public uint dwNumberOfProcessors;
         public uint dwProcessorType;
         public uint dwAllocationGranularity;
         public ushort wProcessorLevel;
         public ushort wProcessorRevision;
      }

      /// <summary>
      /// Reports the machine's native architecture, so a 32-bit process on 64-bit Windows still
      /// sees AMD64 rather than the emulated x86.
      /// </summary>
      [DllImport("kernel32.dll")]
      internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

      /// <summary>
      /// Copies one INI value into retVal, or def when the file, section or key is missing. Values
      /// longer than size minus one characters are cut short. The returned character count is
      /// ignored by ShowPersonalityFileSetting.
      /// </summary>
      [DllImport("kernel32")]
      private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

      internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
      internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
      internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
      internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;

      /// <summary>
      /// IA64 and every other architecture map to Unknown. Example: on 64-bit Windows with an AMD64
      /// processor, wProcessorArchitecture is 9, which gives X64.
      /// </summary>
      private static Platform GetPlatform()
      {
         SYSTEM_INFO si = new SYSTEM_INFO();
         GetNativeSystemInfo(ref si);
         switch (si.wProcessorArchitecture)
         {
            case PROCESSOR_ARCHITECTURE_INTEL: return Platform.X86;
            case PROCESSOR_ARCHITECTURE_AMD64: return Platform.X64;
         }
         
         return Platform.Unknown;
      }


      #region Show help

      /// <summary>
      /// Only prints text. Main calls it instead of running any check whenever CheckParameters sets
      /// bHelp.
      /// </summary>
      public static void ShowHelp()
      {

         Console.WriteLine("XdPing /Host[<HostName>  <...>] </CheckAllDCTimes> </Help>");
         Console.WriteLine();
         Console.WriteLine("Options:");
         Console.WriteLine("/host HostName  : Specify host(s) to be pinged. If the tool is executed from a XenDesktop Controler(Broker)");
         Console.WriteLine("                  the tool will assume the target device is a VDA and vice versa. If /Host (Remote host) is not sepecified");
         Console.WriteLine("                  information on the local host will be returned.");
         Console.WriteLine("/help           : Shows help on options for the tool");
         Console.WriteLine("/Firewall       : Diplays detailed information on the configuation of the Windows Firewall");
         Console.WriteLine("/ConfigFirewall : Configures the firewall to enable the VDA to be able to communicate correctly");
         Console.WriteLine("/ExportEvents   : Exports XenDesktop related event from the event log");
         Console.WriteLine("/SummCSV        : Export message summary in CSV format xdping.csv.");
         Console.WriteLine("/CheckAllDCTimes: Checks the time on all domain controllers in the domain.");
         Console.WriteLine();
         Console.WriteLine("Example:");
         Console.WriteLine();
         Console.WriteLine("  xdping /host MyDDC01 MyDDC02.corp.example myDDC03 /CheckAllDCTimes /Firewall");
      }
     
      #endregion


     public static void ShowProgramName()
     {
          Console.WriteLine();
          Assembly currAssembly = Assembly.GetEntryAssembly();
          AssemblyName myAssemblyName = new AssemblyName(currAssembly.FullName);
          Console.WriteLine("XDPing {0}", myAssemblyName.Version);
          Console.WriteLine("Created by Northwind Engineering and Escalation teams.");
          Console.WriteLine("Help us improve this tool by providing feedback through http://twitter.com/NorthwindEsc.");
          Console.WriteLine();

     }

     #region Check new XDPing version
     public static void ShowAndCheckVersion()
     {

        String sMsg;
        // VersionUpdate is given a URL from application settings and the executable name. Its
        // IsCurrentVersion result picks between a warning entry and a plain entry in the summary,
        // so this method needs sErrors to exist already.
        XDPing.VersionUpdate vU = new XDPing.VersionUpdate(Properties.Settings.Default.VersionUrl, "XDPing.exe");

        Assembly currAssembly = Assembly.GetEntryAssembly();
        AssemblyName myAssemblyName = new AssemblyName(currAssembly.FullName);

        // A true result is reported as a newer version being available, using the update URL and
        // latest version that VersionUpdate exposes.
        if (vU.IsCurrentVersion(myAssemblyName.Version))
        {
         sMsg = String.Format("Checking version : There is a newer version ({1}) of this tool avaliable. See article for details - {0}", vU.updateurl, vU.latestversion.ToString());
         AddToSummary(sMsg, DISPLAY_ERROR_TYPE_WARNING);
        }
        else
        {
           sMsg = "Checking version : You are using the latest version.";
           AddToSummary(sMsg, DISPLAY_ERROR_TYPE_NONE);
        }

        Console.WriteLine(sMsg);
        Console.WriteLine();

     }
     #endregion

     #region Event Log Code

     /// <summary>
     /// Reads every entry of the local Application log through System.Diagnostics.EventLog, keeps
     /// only those whose source equals the literal below and prints each one. Unlike EventLog, it
     /// applies no time window.
     /// </summary>
     private static void EventLog2()
     {
          Heading("Event Log Check");
          String machineName = ".";
          Console.WriteLine("-------------------------------------------------------------\n");
          String logName = "Application";
          EventLog objNewEventlog = new EventLog(logName, machineName);
          EventLogEntryCollection ObjCol = objNewEventlog.Entries;
          ArrayList objECol = new ArrayList();
          // Indexing the collection by position walks the whole log, so the cost grows with the
          // size of the log.
          for (int intCount = 0; intCount < ObjCol.Count; intCount++)
          {
               if (ObjCol[intCount].Source == "netw5v32")
               {
                    objECol.Add(ObjCol[intCount]);
               }
          }
          foreach (EventLogEntry singleEntry in objECol)
          {
               Console.WriteLine(
               "[Index]\t" + singleEntry.Index
               + "\n[EventID]\t" + singleEntry.InstanceId
               + "\n[TimeWritten]\t" + singleEntry.TimeWritten
               + "\n[MachineName]\t" + singleEntry.MachineName
               + "\n[Source]\t" + singleEntry.Source
               + "\n[    UserName]\t" + singleEntry.UserName
               + "\n[Message]\t" + singleEntry.Message +
               "\n---------------------------------------------------\n");
          }
     }


     /// <summary>
     /// Queries the Application log through WMI for the last hour, limited to role-specific event
     /// codes. Any matches are turned into one summary warning, and with /ExportEvents every match
     /// is printed.
     /// </summary>
     private static void EventLog()
     {

      Heading("Event Log Check");

     // The timestamp is one hour before now, converted to UTC and formatted with the current
     // culture's default pattern before being quoted into the query.
     string WMIEventquery = String.Format(WMIEVENTQUERY + System.DateTime.Now.AddHours(-1).ToUniversalTime().ToString() + "'");

     // The controller codes win when both roles were detected, because the controller test comes
     // first.
     if (bisController)
      {
        WMIEventquery += (DDCERRORPART);
      }
     else
      {
       if (bisVDA)
        WMIEventquery += (VDAERRORSPART);
       else
        WMIEventquery += (CLIENTERRORPART);
      }

       ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIEventquery);

       // Apparently searcher.get is expensive each time it is called.
       ManagementObjectCollection mc = searcher.Get();

       // The count printed in the message comes from another searcher.Get() call rather than from
       // mc.
       if (mc.Count > 0)
       {
        Console.WriteLine(AddToSummary(String.Format("   A number of importent errors/warning({0}) have been logged into the event log in the last hour, please check the logs for more details", searcher.Get().Count), DISPLAY_ERROR_TYPE_WARNING));
       }
      else            
       {
        Console.WriteLine("  No importent XenDesktop events detected in the last hour.");
       }

      if (bListEventLogs)
      {
        // Runs the query once more for the listing. Each record is cast to ManagementObject so its
        // properties can be read by name.
        foreach (ManagementBaseObject obj in searcher.Get())
        {
              ManagementObject rec = (ManagementObject)obj; 
              Console.WriteLine(
              "[EventID]\t" + rec["EventCode"]
              + "\n[TimeWritten]\t" + rec["TimeWritten"]
              + "\n[Source]\t" + rec["SourceName"]
              + "\n[Message]\t" + rec["Message"] +
              "\n---------------------------------------------------\n");
        }
     }
     Console.WriteLine("");
     }

    #endregion


    #region General Show
    /// <summary>
    /// Runs the local checks in a fixed order. It returns false when no controller or agent service
    /// is registered, which makes DisplayLocalOutput skip the farm lookup.
    /// </summary>
    public static bool ShowGeneralOutput()
    {
        ComputerInfo CI = new ComputerInfo();

        // Server detection is a substring test on the OS full name. The flag only affects which
        // agent services ShowServices lists.
        if (CI.OSFullName.IndexOf("Server") != -1)
        {
            bisServerOS = true;
          }
        else
         {
            bisServerOS = false;
        }

        bool bIsSupported = true;

        // ShowMachine must come before ShowUser and ShowTime because it sets bMembership and
        // m_computerDomain, which they read. ShowNICs must come before any PingWCF so that the
        // address-to-adapter map is filled.
        ShowMachine();
        ShowUser();
        ShowTime();
        ShowNICs();

        // CDSController is checked first, then ObrotroBrokerService. Each ShowEndpoints call that
        // finds its service also sets XDVersion, which ShowServices depends on.
        bisController = ShowEndpoints("CDSController");

        if (bisController == false)
         bisController = ShowEndpoints("ObrotroBrokerService");

        // The || short-circuits: when WorkstationAgent is registered, BrokerAgent is not probed
        // and XDVersion keeps the value from WorkstationAgent. On a machine with both roles, this
        // runs after the controller check and overwrites the version code that check set.
        bisVDA= ShowEndpoints("WorkstationAgent") || ShowEndpoints("BrokerAgent");

        if ((bisController == false) && (bisVDA == false))
        {
         // On a machine with neither role only the event log check runs, using the client event
         // codes. Services, DNS, port and firewall checks are skipped.
         Console.WriteLine(AddToSummary("Machine is neither a Controller nor a VDA. XDPing must be running on a client", DISPLAY_ERROR_TYPE_IMPORTANT));
         EventLog();
         bIsSupported = false;
        }
        else
        {
          ShowServices(bisController);
          ShowDNS();

          if (bisVDA)
            DiaplayClientDetails();

          // Runs after the endpoint pings but before the firewall check and before the farm lookup
          // in DisplayLocalOutput, both of which read wcfPort.
          SetWcfPort();
          EventLog();
          ShowWindowsFirewall();
        }

        return bIsSupported;
    }
    #endregion


    #region Client Connection Code


    static public void DiaplayClientDetails()
    {
      Heading("Client Details");

      DisplayClientConnectionSettings();

    }

    /// <summary>
    /// Lists the sessions reported for this machine. When there is at least one, it reads the
    /// latency and bandwidth estimates from the NetPerf wrapper and classifies the link.
    /// </summary>
    static public void DisplayClientConnectionSettings()
    {
      long bandwidth, latency, usage;
      // create a wrapper object
      NetPerf.Network net = new NetPerf.Network();

      // enumerate the client details is there is activity on device
      IList<String> clientDetails = ClientIP.ClientIP.ListSessions(Environment.MachineName);

      bool bClientSession = false;
      string[] session;

      Console.WriteLine("   (Session ID) (Status)    (Name)   (Client IP Address):");
      foreach (string details in clientDetails)
      {
        // Each session string is split on single spaces, and fields 0, 2, 3 and 5 are printed
        // under the header columns above.
        session = details.Split(' ');
        bClientSession = true;
        Console.WriteLine("       {0}        {1}   {2}   {3}", session[0], session[2], session[3], session[5]);

      }

      if (bClientSession)
      {
        latency = net.EstimatedLatency;
        bandwidth = net.EstimatedBandwidth;
        usage = net.OutputBandwidthUsage;

        String sNetworkCondtions;

        // The tests run in order and the first match wins. Examples: bandwidth 20,000,000 at
        // latency 10 is LAN, and any latency over 30 is WAN whatever the bandwidth. At latency 20,
        // a bandwidth of 2,000,000 is DSL, 500,000 is WAN, 0 cannot be detected and 100,000 is
        // dial-up. Exactly 10,000,000 is not over the LAN threshold, so it becomes DSL.
        if ((bandwidth > 10000000) && (latency <= 30))
          sNetworkCondtions = "LAN_CONDITIONS";
        else
          if (latency > 30)
            sNetworkCondtions = "WAN_CONDITIONS";
          else if (bandwidth > 1500000)
            sNetworkCondtions = "DSL_CONDITIONS";
          else if (bandwidth > 256000)
            sNetworkCondtions = "WAN_CONDITIONS";
          else if (bandwidth == 0)
            sNetworkCondtions = "CAN_NOT_DETECT_NETWORK_CODITIONS";
          else
            sNetworkCondtions = "DIALUP_CONDITIONS";

        Console.WriteLine("");
        Console.WriteLine("   Estimated Latency:           {0}", latency.ToString());
        Console.WriteLine("   Estimated Bandwidth:         {0}", new NetPerf.BandwidthNumber(bandwidth));
        Console.WriteLine("   Estimated Network Condition: {0}", sNetworkCondtions);
        Console.WriteLine("   Session Reliability:         {0}", net.UsingSessionReliability);
        Console.WriteLine("");

      }
      else
      {
        Console.WriteLine("");
        Console.WriteLine("    No user session detected");
      }

  }


      #endregion


    public static void CheckControllerInOU()
    {
    }


    #region Summary

    /// <summary>
    /// Prints every collected entry in the order AddToSummary stored it. Each DisplayError writes
    /// its message, then DisplayType is called for its level.
    /// </summary>
    public static void ShowSummary()
    {
        Console.WriteLine();
        Heading("Summary");
        Console.WriteLine(); 

        // The count includes entries of every level, DISPLAY_ERROR_TYPE_NONE among them.
        if (sErrors.Count > 0)
        {
     
         foreach (DisplayError d in sErrors)
         {
          Console.Write("    {0}", d.GetMessage());
          d.DisplayType();
         }

         Console.WriteLine();
         Console.WriteLine("Number of messages reported = {0}", sErrors.Count);
        }
        else
        {
         Console.WriteLine("No errors or warnings reported.");
        }

    }
    #endregion

    #region Active Directory Lookup
    /// <summary>
    /// Finds the farm by GUID through the AD support provider. For each controller it prints the
    /// names, runs a DNS lookup on the DNS name and probes every registrar endpoint with PingWCF.
    /// </summary>
    public static void ShowActiveDirectoryLookup(string guid)
    {
        Heading("Controllers (Active Directory lookup)");

        try
        {

            IADSupportProvider support = ADSupport.CreateProvider();

            IADFarm farm = support.FindFarmByGuid(guid);

            if (farm != null)
            {
                // Get the controller list for the farm
                IList<ADControllerInfo> controllers = farm.FindControllers();

                foreach (ADControllerInfo controller in controllers)
                {

                    Console.WriteLine();
                    Console.WriteLine("  Name  : {0}", controller.ControllerName);
                    Console.WriteLine("    DN  = {0}", controller.ControllerDN);
                    Console.WriteLine("    DNS = {0}", controller.ControllerDns);
                    ShowDNS(controller.ControllerDns);

                    List<RegistrarEndpointInfo> wcfSettings = controller.ControllerRegistrarInfo;
                    int count = 0;

                    foreach (RegistrarEndpointInfo wcfSetting in wcfSettings)
                    {
                        Console.WriteLine("    Registrar #{0}:", count);
                        Console.WriteLine("      Address    = {0}", wcfSetting.Address);
                        Console.WriteLine("      Binding    = {0}", wcfSetting.Binding);
                        Console.WriteLine("      Contract   = {0}", wcfSetting.Contract);

                        // A malformed address makes new Uri throw. Neither catch below handles
                        // that exception, so it reaches the catch in Main and ends the run.
                        PingWCF(new Uri(wcfSetting.Address));

                        count += 1;
                    }
                    Console.WriteLine();
                }
            }
            else
            {
                // A missing farm is recorded as an error, and no controllers are listed.
                Console.WriteLine(AddToSummary(string.Format(" Unable to find farm by guid : {0}", guid), DISPLAY_ERROR_TYPE_ERROR));
                ShowError();
            }


          } 
            catch (ArgumentNullException nullException)
          {
            // Only these two exception types are handled, and only by printing them, so they add
            // nothing to the summary.
            Console.WriteLine();
            Console.WriteLine(nullException);
          }
          catch (ADSupportException adException)
          {
            Console.WriteLine();
            Console.WriteLine(adException);
          }
    }
    #endregion
    
    //*********Object for tracking output errors to be displayed during summary stage

    public static string AddToSummary(String sMessage, int iType)
    {

      // Returns its message unchanged, so callers can record and print in one expression such as
      // Console.Write(AddToSummary(...)). It needs sErrors created by Main, and duplicate messages
      // are kept as separate entries.
      sErrors.Add(new DisplayError(sMessage, iType));
      return sMessage;

    }

    #region CheckParameters
    //*********Parse the parameters*************

    public static String[] CheckParameters(String[] saParms)
    {

        // The host array is sized to the argument count, so it always has room. Slots after the
        // last host stay null, and QuerySpecifiedHosts skips them. Only the option text is
        // lowercased for matching; host names are stored as typed.
        String[] saHosts = new string[saParms.Length];
        int iHosts = 0;

        for (int i = 0; i < saParms.Length;)
        {

        switch (saParms[i].ToLower())
            {

            // Moving the index to the end means every argument after /help is ignored.
            case "/help":
                bHelp = true;
                i = saParms.Length;
                break;

            case "/checkalldctimes":
                ++i;
                bCheckAllDCTime = true;
                break;

            case "/firewall":
                ++i;
                bFirewall = true;
                break;

            case "/configfirewall":
               ++i;
               bConFigFirewall = true;
               break; 

             case "/exportevents":
               ++i;
               bListEventLogs = true;
               break;

              case "/summcsv":
               ++i;
               bSummCSV = true;
               break;

            case "/host":
                ++i;

                // Host names are taken until an argument containing a slash, which starts the next
                // option. Example: /host a b /firewall stores a and b, then the outer loop handles
                // /firewall. A second /host appends to the first list because iHosts is not reset.
                while (i < saParms.Length)
                {
                    if (saParms[i].Contains("/"))
                     break;

                    saHosts.SetValue(saParms[i], iHosts);
                    i++;
                    iHosts++;

                }

                if (iHosts > 0)
                 bHosts = true;

                break;
            
            // Unrecognised arguments are skipped, including host names given without /host.
            default:
                i++;
                break;
 
           }

          }

         // When no option took effect, including /host with no names after it, the run becomes a
         // help request after the warning is printed.
         if ((bCheckAllDCTime == false) && (bHelp == false) && (bHosts == false) && (bFirewall == false) && (bConFigFirewall == false) && (bListEventLogs == false) && (bSummCSV == false))
          {
            Console.WriteLine("Invalid Options");
            bHelp = true;
         }
        
        
        return saHosts;
    }
    #endregion

    #region FindParameter
    /// <summary>
    /// Uses an exact, case-sensitive comparison, unlike CheckParameters, which lowercases. It
    /// returns at the first match.
    /// </summary>
    public static bool FindParameter(String[] sArrParms, string sParm)
    {

      bool bFound = false;

      foreach (string s in sArrParms)
      {
       if (s == sParm)
       {
        bFound = true;
        break;
       }
      }

      return bFound;
    }
    #endregion

    #region Write Summary out as csv file
    /// <summary>
    /// Writes a header row, then one row per summary entry from GetMessageCSV, and replaces any
    /// existing file. Main passes a relative name, which resolves against the current working
    /// directory.
    /// </summary>
    public static void WriteOutSummaryCSV(string sFileName)
    {

      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Message Type, Message");

      foreach (DisplayError d in sErrors)
      {
           sb.AppendLine(d.GetMessageCSV());
      }

      File.WriteAllText(sFileName, sb.ToString());



    }
    #endregion

    #region QuerySpecifiedHosts
    /// <summary>
    /// The role is inverted: on a controller the hosts are treated as agents, and elsewhere as
    /// controllers. The path in the URL template changes to match.
    /// </summary>
    public static void QuerySpecifiedHosts(String[] arrHosts)
    {

      String sHostLabel;
      String sService;

      if (bisController)
      {
       Heading("Workstations (manually specified)");
       Console.WriteLine();
       sService = "http://{0}/Obrotro/VirtualDesktopAgent/IConfiguration";
       sHostLabel = "  Workstation: {0}";
      }
      else
      {
       Heading("Controllers (manually specified)");
       Console.WriteLine();
       sService = "http://{0}/Obrotro/CdsController/IRegistrar";
       sHostLabel = "  Controller: {0}";
      }
      
      foreach (string sHostOrig in arrHosts)
      {
           String sHost =  sHostOrig;
           String sRealName = sHostOrig;

              // Skips the null slots left in the oversized array from CheckParameters.
              if (sHostOrig != null)
              {
               // A name without a colon gets wcfPort appended. A name with a colon keeps its port,
               // and only the part before the first colon is used for DNS. Example with wcfPort
               // 80: ddc01 is probed as ddc01:80, while ddc01:8080 is probed on port 8080 and
               // resolved as ddc01.
               if (!sHost.Contains(":"))
               {
                 sHost += ":";
                 sHost += wcfPort;
               }
               else
               {
               sRealName = sHostOrig.Remove(sHostOrig.IndexOf(":"));
               }


               Console.WriteLine(sHostLabel, sHost);
               ShowDNS(sRealName);

               // The template turns host:port into an http URL, which PingWCF(Uri) splits back
               // into host, port and path.
               var uri = new Uri(String.Format(sService, sHost));
               PingWCF(uri);

               Console.WriteLine();
              }
      }
    }
    #endregion


    #region Main Program Area
    /// <summary>
    /// sErrors must exist before ShowAndCheckVersion, which already adds a summary entry. With
    /// arguments, help replaces every check; otherwise the local checks run, then the named hosts,
    /// the CSV export and the printed summary, in that order.
    /// </summary>
    public static void Main(string[] argv)
    {
       try
       {
      
      sErrors = new List<DisplayError>();
          ShowProgramName();
         ShowAndCheckVersion();

         if (argv.Length > 0)
        {    
           String[] arrSmHosts = CheckParameters(argv);

           if (bHelp)
          {
            ShowHelp();  
          }
           else
          {
            DisplayLocalOutput();

           if (bHosts)
           {
             QuerySpecifiedHosts(arrSmHosts);
           }

          if (bSummCSV)
          {
           Console.WriteLine("-- Writing summary to xdping.csv");
           // The CSV is written before ShowSummary prints, so it holds the same entries as the
           // printed summary.
           WriteOutSummaryCSV("xdping.csv");
          }

          ShowSummary();

       }
      }
     else
      {
        DisplayLocalOutput();

        if (bSummCSV)
          {
           Console.WriteLine("-- Writing summary to xdping.csv");
           WriteOutSummaryCSV("xdping.csv");
          }

        ShowSummary();
         
      }

      }
            catch (Exception ex)
            {
                // Any exception that escapes the checks ends the run and goes to the Application
                // log, with the entry assembly's name as the source, rather than to the console.
                EventLog eventLog = new EventLog();
                eventLog.Source = Assembly.GetEntryAssembly().GetName().Name;
                eventLog.WriteEntry(ex.Message);
            }
     }
    #endregion

    /// <summary>
    /// Only agents read a port. On controllers, and on platforms that are neither x86 nor x64,
    /// wcfPort keeps its current value.
    /// </summary>
    private static void SetWcfPort()
    {
       
        if (bisVDA)
        {
            // client or server
            String keyvalue;
            // The newer value name is tried before the older one. Values are read with as string,
            // so a value stored as a number comes back as int and counts as missing. A non-numeric
            // string makes Convert.ToInt32 throw, which reaches the catch in Main.
            if (bisX86)
            {
               //THis key VALUE is available on Xd50 VDA
               keyvalue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\VirtualDesktopAgent", "ControllerRegistrarPort", null) as string;
               //This key value is available on XD40, XD50 is well for backward compatable
               if (keyvalue == null)
                   keyvalue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\VirtualDesktopAgent\InstallData", "WCF_PORT", null) as string;
               // A VDA with neither registry value keeps the default of 80.
               if (keyvalue != null)
                   wcfPort = Convert.ToInt32(keyvalue);
            }
            else if (bisX64)
            {
                //THis key VALUE is available on Xd50 VDA
                keyvalue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obrotro\VirtualDesktopAgent", "ControllerRegistrarPort", null) as string;
               //This key value is available on XD40, XD50 is well for backward compatable
               if (keyvalue == null)
                   keyvalue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obrotro\VirtualDesktopAgent\InstallData", "WCF_PORT", null) as string;
               // Same lookup order under Wow6432Node, where a 32-bit agent's keys appear on a
               // 64-bit system.
               if (keyvalue != null)
                   wcfPort = Convert.ToInt32(keyvalue);
            }
        }

    }

    #region Windows Firewall Codes
    /// <summary>
    /// Depends on ShowServices having set isFirewallDisabled. Otherwise it reports whether the
    /// firewall is enabled, checks the agent rules, and prints either the whole current profile
    /// (/Firewall) or only its name.
    /// </summary>
    private static void ShowWindowsFirewall()
    {
       Heading("Windows Firewall Settings");
       string status;
       if (isFirewallDisabled)
       {
          Console.WriteLine("  XDPing has detected that the {0} service is not runnning. Skipping firewall check.", sFirewallServicename);
          return;
       }

       FirewallInteraction FwInteraction = new FirewallInteraction(0);
       FwInteraction.CreateFwInstance(0);

       if (FwInteraction.IsFirewallEnabled())
       {
        status = "Enabled";
       }
       else
       {
        status = "Disabled";
       }

       Console.WriteLine();
       Console.WriteLine("Status : {0}", status);
       Console.WriteLine();

       if (FwInteraction.IsFirewallEnabled())
       { Console.WriteLine("Advanced Firewall: {0}", FwInteraction.IsAdvFirewallSupported); }

       // Rule checks run only on agents while the firewall is enabled. Controllers get only the
       // status and profile.
       if (FwInteraction.IsFirewallEnabled() && bisVDA)
       { 
          CheckFirewallRules(FwInteraction); 
       }

       if (bFirewall)
       {
         FwInteraction.DisplayCurrentProfile();
       }
       else
       {
         Console.WriteLine("Current Profile name : {0}",FwInteraction.GetCurrentProfileName());
       }

    }
    #endregion

    #region Check Firwall Rules

    /// <summary>
    /// Passes wcfPort, both role flags and the /ConfigFirewall flag to CheckPortsStatus. A false
    /// result becomes an error entry in the summary.
    /// </summary>
    private static void CheckFirewallRules(FirewallInteraction firewall)
    {
        Heading("Check Firwall Rules");
        bool ruleEnabled = firewall.CheckPortsStatus(wcfPort, bisVDA, bisController, bConFigFirewall);

        if (!ruleEnabled)
        {
            Console.Write(AddToSummary("  Service port disabled for Firewall",DISPLAY_ERROR_TYPE_ERROR));
            ShowError();
        }
        else
        {
            Console.Write("  Service port enabled for Firewall" );
            ShowOK();
        }
        Console.WriteLine();
    }

    #endregion

    #region Display Output
    /// <summary>
    /// ShowFarm runs only when a role was detected and the machine is not a controller, so
    /// controllers stop after the general output.
    /// </summary>
    private static void DisplayLocalOutput()
    {
       // Verify host platform
       if (ShowGeneralOutput())
       {
        if (bisController == false)
        {
          ShowFarm();
        }


       }
    }

    #endregion


    #region Private Code

    #region Show User

    /// <summary>
    /// Prints the current user's identity and flags any authentication type other than Kerberos as
    /// an error. Group names are listed only when ShowMachine verified domain membership.
    /// </summary>
    private static void ShowUser()
    {
      Heading("User");
      Console.WriteLine();

      // Get the machine identity.
      string machineName = Environment.MachineName;

      // Get the user identity (esnures AD connectivity)
      string userDomain = Environment.UserDomainName;
      string userName = Environment.UserName;
      Console.WriteLine("  User Name      = {0}", userName);
      Console.WriteLine("  User Domain    = {0}", userDomain);

      WindowsIdentity me = WindowsIdentity.GetCurrent();
      Console.Write("  Authentication = {0}", me.AuthenticationType);
      // The comparison is exact and case-sensitive against the string form of AuthenticationType.
      if (ShowErrorIf(me.AuthenticationType.ToString() != "Kerberos"))
      {
         AddToSummary("Kerberos authentication not in use", DISPLAY_ERROR_TYPE_ERROR);
      }

      WindowsPrincipal principal = new WindowsPrincipal(me);

      Console.WriteLine("  Groups:");
      // bMembership is set only by ShowMachine, so unless ShowMachine runs first the groups are
      // always skipped with a warning.
      if (bMembership)
      {
         foreach (IdentityReference group in me.Groups)
         {
            // A group that cannot be expressed as an NTAccount is reported by its SID string and
            // added to the summary as a warning, one entry per group.
            if (group.IsValidTargetType(typeof(System.Security.Principal.NTAccount)))
            {
               Console.WriteLine("     {0}", group.Translate(typeof(System.Security.Principal.NTAccount)));
            }
            else
            {
               Console.WriteLine(AddToSummary(String.Format("Unable to translate group name from SPID  {0}", group.Value), DISPLAY_ERROR_TYPE_WARNING));
               ShowWarning();
            }
         }
      }
      else
      {
         Console.Write(AddToSummary("Skiping enumeration of user groups as Domain membership check above has failed.", DISPLAY_ERROR_TYPE_WARNING));
         ShowWarning();
      }

      Console.WriteLine();
    }

    #endregion


    #region Show Machine

    /// <summary>
    /// Records the OS version and platform, then reads the domain role and domain name from WMI.
    /// For domain members it verifies the machine account by translating it to a SID.
    /// </summary>
    private static void ShowMachine()
    {
      Heading("Local Machine");
      Console.WriteLine();

      Os = Environment.OSVersion;

      // Get the machine identity.
      String machineName = Environment.MachineName;

      Console.WriteLine("  NetBIOS Name = {0}", machineName);
      Console.WriteLine("  OS Version   = {0}", Os.VersionString);

      // An unknown platform prints no platform line and leaves both flags false.
      switch (GetPlatform())
      {
         case Platform.X86:
            bisX86 = true;
            Console.WriteLine("  Platform     = X86 Platform");
            break;
         case Platform.X64:
            bisX64 = true;
            Console.WriteLine("  Platform     = X64 Platform");
            break;
      }

      //get computer/domain information
      var query = new System.Management.SelectQuery("Win32_ComputerSystem");
      var searcher = new System.Management.ManagementObjectSearcher(query);
      System.Management.ManagementObject computerSystem = null;

      // iterate just once
      foreach (System.Management.ManagementObject queryObj in searcher.Get())
      {
         // Only the first Win32_ComputerSystem instance is used.
         computerSystem = queryObj;
         break;// just want the first one
      }

      {
         // WMI returns DomainRole as an unsigned 16-bit value, so the unboxing cast must be
         // UInt16; unboxing to any other type would throw.
         UInt16 domainRole = (UInt16)computerSystem["DomainRole"];
         m_computerDomain = (String)computerSystem["Domain"];

         // Any role above the standalone-workstation value is treated as domain-joined and gets
         // the membership check, servers included. Otherwise the Domain property holds the
         // workgroup name.
         if (domainRole > (UInt16)Role.STANDALONE_WORKSTATION)
         {
            Console.WriteLine();
            Console.WriteLine("  Computer Domain: {0}", m_computerDomain);
            Console.WriteLine("    Role       = {0}", DomainRole(domainRole));

            try
            {
               // The machine account is DOMAIN\NAME$, and a successful translation to a SID shows
               // the domain can resolve it. Example: domain corp.example and machine PC01 give
               // corp.example\PC01$.
               NTAccount ntAccount = new NTAccount(String.Format("{0}\\{1}$", m_computerDomain, machineName));
               SecurityIdentifier sidDomain = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
               Console.Write("    Membership = Verified, SID:{0}", sidDomain);
               ShowOK();
               bMembership = true;
            }
               // IdentityReference.Translate can thow ArgumentException, IdentityNotMappedException, SystemException
             catch (ArgumentException ex)
            {
               // Only ArgumentException is caught here; other translation exceptions reach the
               // catch in Main and end the run. The trust-failure text is reported as an error and
               // any other message only as a warning, and both leave bMembership false.
               if ( (ex.Message != null) && (ex.Message.Trim() == TRUST_FAILURE) )
               {
                 Console.Write(AddToSummary("    Membership = <Local machine not correctly registered in domain>", DISPLAY_ERROR_TYPE_ERROR));
                 ShowError();
               }

               else
               {
               Console.Write(AddToSummary(String.Format("    Membership = Verification error, {0} <{1}>", ex.GetType(), ex.Message), DISPLAY_ERROR_TYPE_WARNING));
               ShowWarning();
               }
            }

         }
         else
         {
            Console.WriteLine("  Workgroup    = {0}", m_computerDomain);
            Console.WriteLine("  Role         = {0}", DomainRole(domainRole));
         }

      }
      {
         Console.WriteLine();
      }
    }

    #endregion


    #region Show Time
    /// <summary>
    /// Prints local and UTC time and the configured NTP server, then the offset from the domain's
    /// time source. With /CheckAllDCTimes it also prints the offset from every domain controller.
    /// </summary>
    private static void ShowTime()
    {
        Heading("Local Machine Time");
        Console.WriteLine();

        DateTime now = DateTime.Now;
        TimeZone tz = TimeZone.CurrentTimeZone;
        string timeZoneName = now.IsDaylightSavingTime() ? tz.DaylightName : tz.StandardName;

        // Null when the W32Time value is missing or is not a string, in which case the line prints
        // empty.
        string ntpServer = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\W32Time\Parameters", "NtpServer", null) as string;
        Console.WriteLine("  UTC   = {0}", now.ToUniversalTime());
        Console.WriteLine("  Local = {0} ({1})", now, timeZoneName);
        Console.WriteLine("  DST   = {0}", now.IsDaylightSavingTime() ? "Yes" : "No");
        Console.WriteLine("  NtpServer = {0}", ntpServer);
        Console.WriteLine();

        Heading("Domain Controller(s) Time");
        Console.WriteLine();

        // Domain controller
        DateTime remoteTime = GetControllerTime();

        // MinValue is the failure marker from GetControllerTime. That method has already recorded
        // one summary error, and the else branch adds a second.
        if (remoteTime > DateTime.MinValue)
        {
            // The remote time is converted to local time before subtracting. Example: 90 seconds
            // apart gives TotalMinutes 1.5, truncated to 1, which shows OK; 2 minutes 59 seconds
            // gives 2, which is a warning.
            TimeSpan ts = now.Subtract(remoteTime.ToLocalTime());

            int iMinutes =  Math.Abs((int)ts.TotalMinutes);

            Console.Write("\r\nDate/Time from {0} : {1} : Time difference (mins): {2}", m_computerDomain, remoteTime.ToLocalTime(),iMinutes);
            // The returned level is not used here, so this offset is printed but not added to the
            // summary.
            DisplayDifferenceOutput(iMinutes);

            Console.WriteLine();

            // display all domain controller time
            if (bCheckAllDCTime)
            {
              // Enumerates the current domain's controllers through
              // System.DirectoryServices.ActiveDirectory. Exceptions from this lookup are not
              // caught in this method.
              DomainControllerCollection dcCol = Domain.GetCurrentDomain().DomainControllers;
              Console.WriteLine("Number of Controllers : {0}", dcCol.Count);

              foreach (DomainController dc in dcCol)
                {
                  remoteTime = DateTime.MinValue;
                  Console.Write("Controller name: {0}", dc.Name);
                  // CurrentTime is read twice per controller, once for printing and once for the
                  // comparison, so the two readings can differ slightly.
                  Console.WriteLine("Local Time: {0}", dc.CurrentTime.ToLocalTime().ToShortTimeString());
                  remoteTime = dc.CurrentTime.ToLocalTime();

                  if (remoteTime == DateTime.MinValue)
                  {
                    AddToSummary(String.Format("Unable to obtain time from domain controller called {0}", dc.Name), DISPLAY_ERROR_TYPE_ERROR);
                    ShowError();
                   }
                  else
                  {
                    ts = now.Subtract(remoteTime);
                    // As above, the whole difference in minutes without its sign, so 1h02m gives 62.
                    iMinutes = Math.Abs((int)ts.TotalMinutes);
                    Console.Write("    -  Time Difference = {0} minutes", iMinutes);
                    int ret = DisplayDifferenceOutput(iMinutes);

                    // Only warnings and errors go to the summary; an OK offset is only printed.
                    if (ret != DISPLAY_ERROR_TYPE_NONE)
                      {
                       AddToSummary(String.Format("    -  Time Difference = {0} minutes", iMinutes), ret);
                     }

                   }
                }
            
             }

           }
        else
        {
            AddToSummary("Unable to obtain time from domain controller.", DISPLAY_ERROR_TYPE_ERROR);
        }
    }

    /// <summary>
    /// Prints the status tag for an offset in whole minutes and returns its level: 0 or 1 is OK, 2
    /// to 4 is a warning, and 5 or more is an error. Example: 3 prints WARNING and returns
    /// DISPLAY_ERROR_TYPE_WARNING. Callers pass non-negative values from Math.Abs.
    /// </summary>
    private static int DisplayDifferenceOutput(int iMinutes)
    {
      int iRet = DISPLAY_ERROR_TYPE_NONE;

      switch(iMinutes)
      {
             case 0:
             case 1:
             {
               ShowOK();
               iRet = DISPLAY_ERROR_TYPE_NONE;
               break;
             }

             case 2:
             case 3:
             case 4:
             {
               ShowWarning();
               iRet = DISPLAY_ERROR_TYPE_WARNING;
               break;
              }

             case 5:
             default:
              {
               ShowError();
               iRet = DISPLAY_ERROR_TYPE_ERROR;
               break;
              }
      }

      return iRet;
    }

    #endregion

    #region Show Network

    /// <summary>
    /// Prints each adapter's type, speed, status, MAC, name-server and gateway lists and unicast
    /// addresses. Its call to ShowAddresses also fills IPtoNIC for the later probes.
    /// </summary>
    static void ShowNICs()
    {
        Heading("Network Interfaces");

        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

        int count = 0;
        foreach (NetworkInterface nic in nics)
        {
            Console.WriteLine();

            // Speed is in bits per second and is shown in megabits, switching to gigabits when the
            // megabit figure is a whole multiple of 1000. Examples: 1,000,000,000 gives 1000 and
            // then 1G; 100,000,000 gives 100M. Anything under 1,000,000 gives 0, which divides
            // evenly and shows as 0G.
            long speed = nic.Speed / 1000000;
            char units = 'M';

            if (speed / 1000 * 1000 == speed)
            {
                speed /= 1000;
                units = 'G';
            }

            // IsLoopback gets the adapter's position in this enumeration, which it compares with
            // the loopback interface index.
            Console.WriteLine("  NIC #{0} \"{1}\"{2}{3}:", count, nic.Name, IsLoopback(count), IsReceiveOnly(nic));
            Console.WriteLine("    Network      = {0}, {1}{2}b/s, {3}", nic.NetworkInterfaceType, speed, units, nic.OperationalStatus);

            PhysicalAddress pa = nic.GetPhysicalAddress();

            // Adapters with no hardware address equal PhysicalAddress.None and print no MAC line.
            // Otherwise each byte prints as two hex digits joined by colons, for example
            // 00:1A:2B:3C:4D:5E.
            if (!pa.Equals(PhysicalAddress.None))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte group in pa.GetAddressBytes())
                {
                    if (sb.Length > 0)
                        sb.Append(":");
                    sb.Append(group.ToString("X2"));
                }
                Console.WriteLine("    MAC          = {0}", sb);
            }

            IPInterfaceProperties props = nic.GetIPProperties();

            string dnsSuffix = props.DnsSuffix;
            if (!String.IsNullOrEmpty(dnsSuffix))
                Console.WriteLine("    DNS suffix   = {0}", props.DnsSuffix);

            ShowCollection("DNS servers ", props.DnsAddresses);
            ShowCollection("WINS servers", props.WinsServersAddresses);
            ShowCollection("Gateways    ", props.GatewayAddresses);
            ShowCollection("DHCP server ", props.DhcpServerAddresses);
            ShowAddresses(nic, props.UnicastAddresses);

            count++;
        }
        Console.WriteLine();
    }

    /// <summary>
    /// Overload for gateways, whose collection holds wrapper objects with an Address property
    /// rather than plain IPAddress values. A null or empty collection prints nothing.
    /// </summary>
    private static void ShowCollection(string title, GatewayIPAddressInformationCollection c)
    {
        if ((c != null) && (c.Count > 0))
        {
            Console.Write("    {0} = ", title);
            foreach (GatewayIPAddressInformation gw in c)
            {
               Console.Write("{0} ", gw.Address);
            }
            Console.WriteLine();
        }
    }

    private static void ShowCollection(string title, IPAddressCollection c)
    {
        if ((c != null) && (c.Count > 0))
        {
            Console.Write("    {0} = ", title);
            foreach (IPAddress ip in c)
            {
                Console.Write("{0} ", ip);
            }
            Console.WriteLine();
        }
    }

    /// <summary>
    /// Each address is recorded in IPtoNIC before it is printed, replacing any adapter recorded
    /// earlier for the same address.
    /// </summary>
    private static void ShowAddresses(NetworkInterface nic, UnicastIPAddressInformationCollection c)
    {
        int count = 0;

        foreach (UnicastIPAddressInformation unicast in c)
        {
            IPtoNIC[unicast.Address] = nic;

            Console.WriteLine("    Address #{0}   = {1}/{2}{3}{4}",
                count,
                unicast.Address,
                unicast.IPv4Mask,
                AddressState(unicast),
                Origin(unicast));
            Console.WriteLine("           Lease = {0}", Lifetime(unicast));

            count++;
        }
    }

    private static string IsLoopback(int n)
    {
        return (NetworkInterface.LoopbackInterfaceIndex == n) ? ", Loopback" : "";
    }

    /// <summary>
    /// These helpers return an empty suffix when the property throws PlatformNotSupportedException,
    /// so older Windows versions print less instead of failing.
    /// </summary>
    private static string IsReceiveOnly(NetworkInterface nic)
    {
        try
        {
            return nic.IsReceiveOnly ? ", ReceiveOnly" : "";
        }
        catch (PlatformNotSupportedException)
        {
            return "";
        }
    }

    private static string AddressState(UnicastIPAddressInformation ipai)
    {
        try
        {
            return String.Format(", {0}", ipai.DuplicateAddressDetectionState);
        }
        catch (PlatformNotSupportedException)
        {
            return "";
        }
    }

    private static string Origin(UnicastIPAddressInformation ipai)
    {
        try
        {
            return String.Format(", Origin={0}/{1}", ipai.PrefixOrigin, ipai.SuffixOrigin);
        }
        catch (PlatformNotSupportedException)
        {
            return "";
        }
    }

    /// <summary>
    /// When the preferred and valid lifetimes are not supported, only the DHCP lease is shown.
    /// </summary>
    private static string Lifetime(UnicastIPAddressInformation ipai)
    {
        try
        {
            return String.Format("{0}/{1}/{2}",
                ipai.DhcpLeaseLifetime, ipai.AddressPreferredLifetime, ipai.AddressValidLifetime);
        }
        catch (PlatformNotSupportedException)
        {
            return String.Format("{0}", ipai.DhcpLeaseLifetime);
        }
    }

    #endregion


    #region Show Services

    /// <summary>
    /// Scans every installed service once, keeping those on the list for the role and version in a
    /// dictionary keyed by service name, and notes whether the OS firewall service is stopped. It
    /// then prints the expected services in a fixed order, flagging any that are missing or not
    /// running.
    /// </summary>
    static void ShowServices(bool isController)
    {
        Heading(String.Format("{0} Services", isController ? "Controller" : "Workstation"));

        ServiceController[] allServices = ServiceController.GetServices();

        Dictionary<String, ServiceController> xdServices = new Dictionary<String, ServiceController>();

        foreach (ServiceController service in allServices)
        {
            string name = service.ServiceName;

            bool individualservice;

           if (isController)
           {
            // XDVersion, set by ShowEndpoints, picks the list: the oldest set up to VERSIONXD40,
            // the middle set up to VERSIONXD55, and the newest set for anything higher.
            if (XDVersion <= VERSIONXD40)
                  individualservice = (
                   name == "CdsController" ||
                   name == "CdfSvc" ||
                   name == "CdsImaProxy" ||
                   name == "IMAService" ||
                   name == "CTXLMC" ||
                   name == "ObrotroLicensing" ||
                   name == "Obrotro_GTLicensingProv" ||
                   name == "CtxLSPortSvc" ||
                   name == "ObrotroManagementServer" ||
                   name == "MFCom" ||
                   name == "ctxpoolmgr" ||
                   name == "IMAAdvanceSrv" || // MCS
                   name == "ObrotroXTEServer");  //MCS
            else
            {
                if (XDVersion <= VERSIONXD55)
                {
                    individualservice = (
                        name == "ObrotroADIdentityService" ||
                        name == "ObrotroBrokerService" ||
                        name == "ObrotroConfigurationService" ||
                        name == "CdfSvc" ||
                        name == "ObrotroHostService" ||
                        name == "ObrotroMachineCreationService" ||
                        name == "ObrotroMachineIdentityService" ||
                        name == "xensvc");
                }
                else
                {
                    individualservice = (
                        name == "ObrotroBrokerService" ||
                        name == "ObrotroAdIdentityService" ||
                        name == "ObrotroConfigurationService" ||
                        name == "ObrotroConfigurationLogging" ||
                        name == "ObrotroDelegatedAdmin" ||
                        name == "ObrotroMachineCreationService" ||
                        name == "ObrotroHostService" ||
                        name == "ObrotroMonitor" ||
                        name == "ObrotroEnvTest" ||
                        name == "ObrotroStorefront" ||    
                        name == "CdfSvc");
                }

            }
           }
           else
           {
             individualservice = (name == "Obrotro CGP Server Service" ||
                    name == "WorkstationAgent" ||
                    name == "Obrotro Encryption Service" ||
                    name == "PorticaService" ||
                    name == "BrokerAgent" ||
                    name == "cpsvc");
           }

            // Matching services stay open for ShowService, which disposes each one as it prints
            // it. All other services are disposed in the else branch.
            if (individualservice)
            {
                xdServices[name] = service;
            }
            else
            {
             // MpsSvc = Firewall on Windows 7 (Studio).
             // SharedAccess = Firewall on Windows 2003 (DDC).

             if ((((Os.Version.Major == 6) && (name == "MpsSvc")) || ((Os.Version.Major == 5) && (name == "SharedAccess"))))
             {
              // A firewall service that exists but is not Running marks the firewall as off for
              // ShowWindowsFirewall. On OS major versions other than 5 and 6 neither name matches,
              // so the firewall check is never skipped.
              if (service.Status != ServiceControllerStatus.Running)
              {
               // properly store display name of the firewall service,
               // as we do the operations not all in the same code-block anymore

              sFirewallServicename = service.DisplayName;
              isFirewallDisabled = true;
              }
             }
            service.Dispose();
            }
          }

       if (isController)
       {
        // The print branches mirror the collection branches. For a version code above VERSIONXD70
        // none of these lists is printed, only the licensing part below.
        if (XDVersion <= VERSIONXD40)
        {
         ShowService(xdServices, "CdsController");
         ShowService(xdServices, "CdsImaProxy");
         ShowService(xdServices, "IMAService");
         ShowService(xdServices, "IMAAdvanceSrv");
         ShowService(xdServices, "MFCom");
         ShowService(xdServices, "ObrotroXTEServer");
         ShowService(xdServices, "ObrotroManagementServer");
         ShowService(xdServices, "ctxpoolmgr");
         ShowService(xdServices, "CdfSvc");
        }
         else
            if (XDVersion <= VERSIONXD55)
            {
                ShowService(xdServices, "ObrotroADIdentityService");
                ShowService(xdServices, "ObrotroBrokerService");
                ShowService(xdServices, "ObrotroConfigurationService");
                ShowService(xdServices, "CdfSvc");
                ShowService(xdServices, "ObrotroHostService");
                ShowService(xdServices, "ObrotroMachineCreationService");
                ShowService(xdServices, "ObrotroMachineIdentityService");
                ShowService(xdServices, "xensvc");
            }
            else
                if (XDVersion <= VERSIONXD70)
                {
                    ShowService(xdServices, "ObrotroBrokerService");
                    ShowService(xdServices, "ObrotroAdIdentityService");
                    ShowService(xdServices, "ObrotroConfigurationService");
                    ShowService(xdServices, "ObrotroConfigurationLogging");
                    ShowService(xdServices, "ObrotroDelegatedAdmin");
                    ShowService(xdServices, "ObrotroMachineCreationService");
                    ShowService(xdServices, "ObrotroHostService");
                    ShowService(xdServices, "ObrotroMonitor");
                    ShowService(xdServices, "ObrotroEnvTest");  
                    ShowService(xdServices, "ObrotroStorefront");        
                    ShowService(xdServices, "CdfSvc");
                }


         // Licensing services are printed only when at least one was collected, and then all four
         // are printed, so the missing ones show as NOT FOUND errors. Only the oldest controller
         // list contains licensing names, so newer versions always take the else branch.
         if (xdServices.ContainsKey("CtxLSPortSvc") || xdServices.ContainsKey("ObrotroLicensing") || xdServices.ContainsKey("Obrotro_GTLicensingProv") || xdServices.ContainsKey("CTXLMC"))
         {
          ShowService(xdServices, "ObrotroLicensing");
          ShowService(xdServices, "Obrotro_GTLicensingProv");
          ShowService(xdServices, "CtxLSPortSvc");
          ShowService(xdServices, "CTXLMC");
         }
         else // desktop controller or express 5
         {
             Console.WriteLine();
             Console.Write("  Service  : Licensing services not present");
             ShowOK();

         }
       }
       else
       {
         // The agent list depends on the version and, for newer versions, on bisServerOS from
         // ShowGeneralOutput: the desktop-OS list adds PorticaService.
         if (XDVersion <= VERSIONXD55)
         {
          ShowService(xdServices, "WorkstationAgent");
          ShowService(xdServices, "PorticaService");
          ShowService(xdServices, "Obrotro CGP Server Service");
          ShowService(xdServices, "Obrotro Encryption Service");
          ShowService(xdServices, "cpsvc");
         }
         else if (bisServerOS == false)
         {
             // ClientOS
             ShowService(xdServices, "BrokerAgent");
             ShowService(xdServices, "PorticaService");
             ShowService(xdServices, "Obrotro Encryption Service");
             ShowService(xdServices, "cpsvc");
         }
         else
         {
             // non ClientOS
             ShowService(xdServices, "BrokerAgent");
             ShowService(xdServices, "Obrotro Encryption Service");
             ShowService(xdServices, "cpsvc");
         }
       }

       Console.WriteLine();
    }


    /// <summary>
    /// Prints one collected service with its status and dependencies, then removes it from the
    /// dictionary and disposes it, so a second request for the same name reports NOT FOUND. A
    /// missing name is recorded as an error.
    /// </summary>
    static void ShowService(Dictionary<String, ServiceController> xdServices, String name)
    {
      Console.WriteLine();
    if (xdServices.ContainsKey(name))
    {
            ServiceController service = xdServices[name];
            Console.WriteLine("  Service  : {0} (\"{1}\")", name, service.DisplayName);
            Console.Write("    Status = {0}, {1}", service.ServiceType, service.Status);
            if (ShowErrorIf(service.Status != ServiceControllerStatus.Running))
            {
             AddToSummary(String.Format("  Service  : {0} (\"{1}\") is not running.", name, service.DisplayName), DISPLAY_ERROR_TYPE_ERROR);
            }

         ServiceController[] deps = service.ServicesDependedOn;
         if (deps.Length > 0)
         {
                Console.WriteLine("    Prereq =");
                foreach (ServiceController dep in deps)
                {
                    // Each dependency's controller is disposed as soon as its line is printed.
                    using (dep)
                    {
                        Console.WriteLine("      {0} ({1}), {2}",
                            dep.ServiceName, dep.ServiceType, dep.Status);
                    }
                }
         }
         xdServices.Remove(name);
         service.Dispose();
      }
      else
      {
        Console.Write(AddToSummary(String.Format("  Service  : {0} NOT FOUND", name), DISPLAY_ERROR_TYPE_ERROR));
        ShowError();
      }
    }

    #endregion

    #region Show Farm

    /// <summary>
    /// Finds how an agent locates its controllers and stops at the first source that works: the
    /// farm GUID with an Active Directory lookup, then the ListOfDDCs registry value, then the INI
    /// file. The two list sources are tried only for version codes above VERSIONXD40.
    /// </summary>
    static void ShowFarm()
    {
        bool bShowPersonalitySettingControllerList = false;
        bool bShowRegControllerList = false;
        bool bShowFarmGuid = false;

        Heading("XenDesktop Farm");

        // findFarmGuid has already printed the GUID state and, for version codes up to
        // VERSIONXD40, recorded a missing GUID, so in that case the method adds nothing more.
        bShowFarmGuid = ShowFarmGuidSetting();

        if (bShowFarmGuid)
        {
            Console.Write("  Farm GUID is set in the registry to enurmerate DDC list");
            ShowOK();
            return;
        }
        else if (XDVersion > VERSIONXD40)
           // if they are still not exist, try manual input of domain controller list in the registry
        {
            // VDA 5 GA Edition registry setting for VDA to enumeration DDC list (in HKLM\SOFTWARE\Obrotro\VirtualDesktopAgent) format:
            //          value name: ListOfDDCs
            //          value type: REG_SZ
            //          value data: space seperated list of DDC FQDN or IP address (no port)
            bShowRegControllerList = ShowVDAListOfDDC();
            if (bShowRegControllerList)
            {
                Console.Write("  ListOfDDC is set in the registry to enurmerate DDC list");
                ShowOK();
                return;
            }
            // get list of ddcs from personality.ini [vdaData] section, ListOfDDCs name/value pair
            bShowPersonalitySettingControllerList = ShowPersonalityFileSetting();
            if (bShowPersonalitySettingControllerList)
            {
                Console.Write("  ListOfDDC is set in the c:\\personality.ini file to enurmerate DDC list");
                ShowOK();
                return;
            }
            // Reached only when neither list source produced a controller.
            Console.Write(AddToSummary("  It is not possible to enurmerate DDC list from VDA", DISPLAY_ERROR_TYPE_ERROR));
            ShowError();
        }
   }

    /// <summary>
    /// Reads the controller list from the INI file and splits it on commas, spaces and semicolons,
    /// dropping empty pieces. It appends wcfPort to each name and probes them with
    /// QuerySpecifiedHosts. Example: 'ddc1, ddc2' with port 80 becomes ddc1:80 and ddc2:80.
    /// </summary>
    private static bool ShowPersonalityFileSetting()
    {
        bool bShowControllerList = false;
        StringBuilder sbRetVal = new StringBuilder(1024);
        GetPrivateProfileString(
            VDA_DATA_SECTION,
            LIST_OF_DDCS_MEMBER,
            "",
            sbRetVal,
            1024,
            PERSONALITY_INI_FILE_SPEC
        );
        // The empty default passed above leaves the buffer empty when the file, section or key is
        // missing, so the length alone decides whether the value is set.
        bool isSet = (sbRetVal != null && sbRetVal.Length > 0);
        ShowConfigured(isSet);
        char[] seperator = { ',', ' ', ';' };
        string[] arrHosts;
        if (isSet)
        {
            String[] columns = sbRetVal.ToString().Split(seperator, StringSplitOptions.RemoveEmptyEntries);
            arrHosts = new string[columns.Length];
            for (int i = 0;i < columns.Length ;i++ )
            {
                Console.WriteLine("   Controller : {0}", columns[i]);
                // Because the port is appended here, QuerySpecifiedHosts keeps it as given and
                // uses only the name before the colon for DNS.
                string portValue = ":" + wcfPort;
                arrHosts[i] = columns[i] + portValue;
                bShowControllerList = true;
            }
        }
        else
        {
            arrHosts = null;
        }

        if (arrHosts != null)
        {
            QuerySpecifiedHosts( arrHosts);
        }
        return bShowControllerList;
    }

    private static void ShowControllerRegistrySettings()
    {
    }

    /// <summary>
    /// Returns true when findFarmGuid gives back any non-null string, and in that case runs the
    /// Active Directory lookup with it.
    /// </summary>
    private static bool ShowFarmGuidSetting()
    {
        string farmGuid = findFarmGuid();
        if (farmGuid != null)
        {
            ShowActiveDirectoryLookup(farmGuid);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reads FarmGUID from the policy key and from the local key, using the path that matches the
    /// platform, and prefers the policy value. The chosen value is printed and returned, or null
    /// when neither exists.
    /// </summary>
    private static string findFarmGuid()
    {
        Console.WriteLine();
        // show the GroupPolicy side first
        String policyGuid;
        if (bisX86)
        {
            policyGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Obrotro\VirtualDesktopAgent", "FarmGUID", null) as string;
        }
        else if (bisX64)
        {
            policyGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Policies\Obrotro\VirtualDesktopAgent", "FarmGUID", null) as string;
        }
        else
        {
            policyGuid = null;
        }
       
        Console.WriteLine("  Farm GUID (GPO)   : {0}", policyGuid != null ? policyGuid : "Not Set");
        string localRegGuid;
        if (bisX86)
        {
            localRegGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\VirtualDesktopAgent", "FarmGUID", null) as string;
        }
        else if (bisX64)
        {
            localRegGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obrotro\VirtualDesktopAgent", "FarmGUID", null) as string;
        }
        else
        {
            localRegGuid = null;
        }
        
        if (localRegGuid != null && localRegGuid.Length > 0)
        {
            Console.WriteLine("  Farm GUID (local) : {0}", localRegGuid);
        }
        else
        {
             Console.WriteLine("  Farm GUID (local) : NOT SET");
        }

        // ?? falls back only on null, so a policy value that exists but is empty wins over the
        // local value.
        string farmGuid = policyGuid ?? localRegGuid;
        if (farmGuid != null && farmGuid.Length > 0)
        {
            Console.Write("  Farm GUID In Use  : {0}", farmGuid);
            ShowOK();
        }
        else
        {
            // A missing GUID counts as an error only for version codes up to VERSIONXD40. Later
            // versions still have the list sources that ShowFarm tries next.
            if (XDVersion <= VERSIONXD40)
            {
                Console.Write(AddToSummary("  Farm GUID In Use  : NOT SET", DISPLAY_ERROR_TYPE_ERROR));
                ShowError();
            }
            else
            {
                Console.WriteLine("  Farm GUID In Use  : NOT SET");
            }
        }
        return farmGuid;
    }


    /// <summary>
    /// Reads ListOfDDCs from the agent's registry key, appends wcfPort to each name and probes
    /// them. Returns true when at least one name was read.
    /// </summary>
    private static bool ShowVDAListOfDDC()
    {
        Heading("Registry Based Configurations");
        Console.WriteLine("");
        Console.Write("Registry based Controller list (ListOfDDCs) :");
        bool bShowControllerList = false;
        string localRegList = null;
        if (bisX86)
        {
             localRegList = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\VirtualDesktopAgent", LIST_OF_DDCS_MEMBER, null) as string;
        }
       
        // This x64 read is a separate if that runs after the x86 one. ShowMachine sets at most one
        // of the two flags, so only one path is read.
        if (bisX64)
        {
            localRegList = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obrotro\VirtualDesktopAgent", LIST_OF_DDCS_MEMBER, null) as string;
        }

        bool isSet = (localRegList != null && localRegList.Length > 0);
        ShowConfigured(isSet);
        if (isSet)
        {
            // Split uses a single space and keeps empty entries, so two spaces in a row give an
            // empty name. Example: 'ddc1 ddc2' with port 80 gives ddc1:80 and ddc2:80.
            String[] columns = localRegList.Split(' ');
            string[] arrHosts = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                Console.WriteLine("   Controller : {0}", columns[i]);

                string portValue = ":" + wcfPort;
                arrHosts[i] = columns[i] + portValue;
              bShowControllerList = true;
            }
            if (bShowControllerList)
                QuerySpecifiedHosts(arrHosts);
        }

        return bShowControllerList;
    }


    /// <summary>
    /// Treats a service as installed when its ImagePath registry value exists. It then prints the
    /// executable's file version, sets XDVersion from it, reads the WCF endpoints from the
    /// executable's .config file and probes each one. Returns false only when the value is missing.
    /// </summary>
    private static bool ShowEndpoints(String service)
    {
        String path = (string)Registry.GetValue(
            @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + service, "ImagePath", null);
        if (path == null)
        {
            return false;
        }

        Heading("WCF Endpoints: " + service);

        // Quotes are removed so that a quoted path containing spaces becomes a plain file path.
        // The config file is that path plus .config.
        path = Regex.Replace(path, "\"", "");
        string wcfConfig = new FileInfo(path) + ".config";
        Console.WriteLine(path);
        FileVersionInfo versioninfo = FileVersionInfo.GetVersionInfo(path);
        Console.WriteLine("Version Number :" + versioninfo.FileVersion);
        Console.WriteLine();

        char[] charSeparators = new char[] { '.' };
        String[] versionNumbers = versioninfo.FileVersion.Split(charSeparators);
        XDVersion = Convert.ToInt32(versionNumbers[0]) * 10 + Convert.ToInt32(versionNumbers[1]);

        switch (XDVersion)
        {
            case VERSIONXD40:
                Console.WriteLine("XenDesktop version 4");
                break;
            case VERSIONXD50:
                Console.WriteLine("XenDesktop version 5");
                break;
            case VERSIONXD55:
                Console.WriteLine("XenDesktop version 5.5/5.6");
                break;
            case VERSIONXD70:
                Console.WriteLine("XenDesktop version 7.0");
                break;
            default:
                Console.WriteLine("XenDesktop version {0}", versioninfo.FileVersion );
                break;
        }

        foreach (RegistrarEndpointInfo endpointInfo in EnumRegistrarInfo(wcfConfig))
        {
            Console.WriteLine(" {0}:", endpointInfo.Binding);
            Console.WriteLine(" {0}:", endpointInfo.Contract);
            Console.WriteLine(" {0}:", endpointInfo.Address);

            // Only wsHttpBinding endpoints are probed over TCP. Named-pipe endpoints are listed as
            // not tested, and any other binding prints a warning that does not go into the
            // summary.
            switch (endpointInfo.Binding)
            {
                case "wsHttpBinding":
                {
                    PingWCF(new Uri(endpointInfo.Address));
                    break;
                }
                case "netNamedPipeBinding":
                {
                    PingNullPipe(new Uri(endpointInfo.Address));
                    break;
                }
                default:
                {
                    Console.WriteLine("Unknown binding type: {0}", endpointInfo.Binding);
                    ShowWarning();
                    break;
                }
            }
        }
        Console.WriteLine();

        return true;
    }

    /// <summary>
    /// Prints the address with an OK tag without opening the pipe.
    /// </summary>
    private static void PingNullPipe(Uri uri)
    {
        Console.WriteLine("Endpoint -> not Tested - {0}", uri);
        ShowOK();
    }
    #endregion

    #region Show DNS

    /// <summary>
    /// Resolves the local machine's host entry, then reverse-resolves each address and checks the
    /// result against the host name and aliases. A mismatch prints WARNING and becomes a summary
    /// warning.
    /// </summary>
    private static void ShowDNS()
    {
        Heading("DNS Lookups for Local Machine");
        Console.WriteLine();

        IPHostEntry entry = Dns.GetHostEntry(string.Empty);
        Console.WriteLine("  Host Name  : {0}", entry.HostName);
        int count = 0;
        foreach (IPAddress address in entry.AddressList)
        {
            string rDns;
            bool ok = DoRDNSCheck(address, entry, out rDns);
            Console.Write("  Address #{0} = {1} (rDNS: {2})", count++, address, rDns);
            if ( ShowWarningIf(!ok) )
            {
                // The summary names the address by the index printed above.
                AddToSummary(String.Format("DNS check failure on address #{0} = {1} (rDNS: {2})", count - 1, address, rDns), DISPLAY_ERROR_TYPE_WARNING);
            }
        }
        count = 0;
        foreach (string alias in entry.Aliases)
        {
            Console.WriteLine("   Alias #{0}   = {1}", count++, alias);
        }
        Console.WriteLine();
    }

    /// <summary>
    /// Runs the same check for a named host. A failed forward lookup is recorded as an error and
    /// ends the check before any address is tried.
    /// </summary>
    private static void ShowDNS(string rawName)
    {
        Console.WriteLine("    DNS Lookup({0}):", rawName);
        IPHostEntry entry;
        try
        {
            entry = Dns.GetHostEntry(rawName);
        }
        catch (SocketException e)
        {
            Console.Write(AddToSummary(String.Format("      Host Name  = <{0}>", DecodeSocketException(e)), DISPLAY_ERROR_TYPE_ERROR));
            ShowError();
            return;
        }
        Console.WriteLine("      Host Name  = {0}", entry.HostName);
        int count = 0;
        foreach (IPAddress address in entry.AddressList)
        {
            string rDns;
            bool ok = DoRDNSCheck(address, entry, out rDns);
            Console.Write("      Address #{0} = {1} (rDNS: {2})", count++, address, rDns);
            if (ShowWarningIf(!ok))
            {
                AddToSummary(String.Format("DNS check failure on address #{0} = {1} (rDNS: {2})", count - 1, address, rDns), DISPLAY_ERROR_TYPE_WARNING);
            }
        }
        count = 0;
        foreach (string alias in entry.Aliases)
        {
            Console.WriteLine("      Alias #{0}   = {1}", count++, alias);
        }
    }

    /// <summary>
    /// Reverse-resolves the address and passes only when the returned name equals the forward host
    /// name or one of its aliases, ignoring case. Example: forward PC01.corp.example with reverse
    /// pc01.corp.example passes. A failed reverse lookup puts the decoded socket error, in angle
    /// brackets, into the out value and fails.
    /// </summary>
    static bool DoRDNSCheck(IPAddress ipa, IPHostEntry entry, out string rDnsHostName)
    {
        try
        {
            rDnsHostName = Dns.GetHostEntry(ipa).HostName;

            // assume hostname matches hostname, or aliases
            if (entry.HostName.Equals(rDnsHostName, StringComparison.InvariantCultureIgnoreCase))
                return true;
            foreach (string s in entry.Aliases)
            {
                if (s.Equals(rDnsHostName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            // hostnames don't match (rDnsHostName not matched-against)
            return false;
        }
        catch (SocketException e)
        {
            rDnsHostName = String.Format("<{0}>", DecodeSocketException(e));
            return false;
        }
    }

    #endregion


    #region PingWCF

    /// <summary>
    /// DnsSafeHost removes IPv6 brackets, Port falls back to 80 for http URLs without an explicit
    /// port, and AbsolutePath supplies the path used in the request line.
    /// </summary>
    static void PingWCF(Uri uri)
    {
        PingWCF(uri.DnsSafeHost, uri.Port, uri.AbsolutePath);
    }

    /// <summary>
    /// Probes a WCF HTTP endpoint without making a SOAP call. It sends only request headers that
    /// announce a one-byte body with Expect: 100-continue, and counts the service as listening when
    /// the first 21 bytes returned are exactly the interim 100 Continue status line.
    /// </summary>
    static void PingWCF(string host, int port, string service)
    {
        Console.WriteLine("    Ping Service: {0}", service);
        string msg = String.Format("POST {0} HTTP/1.1\r\n" +
            "Content-Type: application/soap+xml; charset=utf-8\r\n" +
            "Host: {1}:{2}\r\n" +
            "Content-Length: 1\r\n" +
            "Expect: 100-continue\r\n" +
            "Connection: Close\r\n\r\n",
        service, host, port);
        Socket s;
        try
        {
            // ConnectSocket prints and swallows its own exceptions and returns null, so failures
            // normally arrive in the null branch below rather than in this catch.
            s = ConnectSocket(host, port);
        }
        catch (SocketException e)
        {
           Console.Write(AddToSummary(string.Format("      Connect = Connection to {0}:{1} failed <{2}>", host, port, DecodeSocketException(e)), DISPLAY_ERROR_TYPE_ERROR));
           ShowError();
           return;
        }
        if (s == null)
        {
           Console.WriteLine(AddToSummary(String.Format("      Connect = Unable to open connection to {0}:{1}", host, port), DISPLAY_ERROR_TYPE_ERROR));
           ShowError();
        }
        else
        {
            Console.Write("      Connect = {0} to {1} via {2}", s.ProtocolType, s.RemoteEndPoint, LocalEndPointToNIC(s));
            ShowOK();
            try
            {
                byte[] outgoing = System.Text.Encoding.ASCII.GetBytes(msg);
                s.Send(outgoing, outgoing.Length, SocketFlags.None);

                // 21 bytes is exactly the length of HTTP/1.1 100 Continue. A shorter read leaves
                // zero bytes at the end of the buffer, so the comparison fails and the reply is
                // reported as invalid.
                byte[] incoming = new byte[21];
                // A receive that waits longer than five seconds throws SocketException, which is
                // handled below as a communication error.
                s.ReceiveTimeout = 5000;
                s.Receive(incoming);
                string reply = System.Text.Encoding.ASCII.GetString(incoming);
                // Sends the one body byte that the Content-Length header promised before the
                // socket is closed.
                s.Send(new byte[] { (byte)' ' }, 1, SocketFlags.None); // don't ask... (we could send two spaces - no difference)
                s.Close();

                if (reply == "HTTP/1.1 100 Continue")
                {
                    Console.Write("      Service = Listening");
                    ShowOK();
                }
                else
                {
                    Console.Write(AddToSummary(String.Format("      Service = Invalid response <{0}>", reply), DISPLAY_ERROR_TYPE_ERROR));
                    ShowError();
                }
            }
            catch (SocketException e)
            {
                s.Close();
                Console.Write(AddToSummary(string.Format("      Service = Communication error: <{0}>", DecodeSocketException(e)), DISPLAY_ERROR_TYPE_ERROR));
                ShowError();
            }
        }
    }

    #endregion


    #region Socket helpers

    /// <summary>
    /// Formats the error as its SocketError name followed by its number. Example: a refused
    /// connection prints ConnectionRefused(error=10061).
    /// </summary>
    static string DecodeSocketException(SocketException ex)
    {
        return String.Format("{0}(error={1})", ex.SocketErrorCode, (int)ex.SocketErrorCode);
    }

    static string WSError2String(int errorCode)
    {
        return null;
    }

    /// <summary>
    /// Names the local address a connected socket used and, when ShowNICs recorded that address,
    /// the adapter it belongs to. Non-IP endpoints are printed as they are.
    /// </summary>
    static string LocalEndPointToNIC(Socket s)
    {
        EndPoint ep = s.LocalEndPoint;
        if (ep is IPEndPoint)
        {
            IPAddress ipa = ((IPEndPoint)ep).Address;
            // This lookup only finds addresses that ShowNICs recorded earlier in this run; any
            // other address leaves nic null.
            NetworkInterface nic;
            IPtoNIC.TryGetValue(ipa, out nic);
            if (nic != null)
            {
                return String.Format("{0} (\"{1}\")", ipa.ToString(), nic.Name);
            }
            else
            {
                return ipa.ToString();
            }
        }
        return ep.ToString();
    }


    #endregion



    #endregion


    #region Parsing Helpers

    /// <summary>
    /// Maps a WMI DomainRole number to text through the Role values. Numbers outside them print as
    /// Unknown(n), for example Unknown(7).
    /// </summary>
    static string DomainRole(UInt16 domainRole)
      {
         switch (domainRole)
         {
            case (UInt16)Role.STANDALONE_WORKSTATION: return "Standalone Workstation";
            case (UInt16)Role.MEMBER_WORKSTATION: return "Member Workstation";
            case (UInt16)Role.STANDALONE_SERVER: return "Standalone Server";
            case (UInt16)Role.MEMBER_SERVER: return "Member Server";
            case (UInt16)Role.BACKUP_DOMAIN_CONTROLLER: return "Backup Domain Controller";
            case (UInt16)Role.PRIMARY_DOMAIN_CONTROLLER: return "Primary Domain Controller";
         }
         return string.Format("Unknown({0})", domainRole);
      }
    #endregion
    #region Socket Code
    private static Socket ConnectSocket(string server, int port)
    {
        // Port 0 or below skips name resolution entirely and returns null.
        if (port > 0)
        {
            try
            {
                // A name that fails to resolve throws into the same outer catch. Every caught
                // exception is only printed to the console, never added to the summary, and the
                // method returns null. An empty address list skips the loop and also returns null.
                IPHostEntry hostEntry = Dns.GetHostEntry(server);
                // Resolved addresses are tried in order and the first connected socket is
                // returned. A socket that fails to connect is closed and the next address tried;
                // a failure on the last address is handled below, which returns null.
                for (int i = 0; i < hostEntry.AddressList.Length; i++)
                {
                    IPEndPoint hostEndPoint = new IPEndPoint(hostEntry.AddressList[i], port);

                    // Create the new socket for the given IP and port
                    Socket tempSocket = new Socket(hostEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        tempSocket.Connect(hostEndPoint);
                    }
                    catch (SocketException)
                    {
                        tempSocket.Close();
                        if (i == hostEntry.AddressList.Length - 1)
                        {
                            throw;
                        }
                    }

                    // After a caught failure on an address that is not the last, tempSocket is
                    // closed and not connected, so the loop moves on to the next address.
                    if (tempSocket.Connected)
                    {
                        return tempSocket;
                    }
                }
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException caught!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException caught!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }
            catch (SecurityException e)
            {
                Console.WriteLine("SecurityException caught!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                Console.WriteLine("Socket has been closed!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine("The Socket is Listening!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }

        }
        return null;

    }

    #endregion


    #region Output Formatting

    /// <summary>
    /// Prints ERROR when condition is true and OK otherwise, then returns the condition so the
    /// caller can add a summary entry in the same if.
    /// </summary>
    private static bool ShowErrorIf(bool condition)
    {
        if (condition)
        {
            ShowError();
        }
        else
        {
            ShowOK();
        }
        return condition;
    }

    private static bool ShowWarningIf(bool condition)
    {
        if (condition)
        {
            ShowWarning();
        }
        else
        {
            ShowOK();
        }
        return condition;
    }

    private static void ShowOK()
    {
        ShowStatus("OK", ConsoleColor.Green);
    }

    /// <summary>
    /// Both outcomes print in green; only the text differs.
    /// </summary>
    private static void ShowConfigured(bool condition)
    {
        String sStatus;

        if (condition) sStatus = "Configured"; else sStatus = "Not Conigured";
        
        {        
        ShowStatus(sStatus, ConsoleColor.Green); 
        }
    }

    private static void ShowWarning()
    {
        ShowStatus("WARNING", ConsoleColor.Yellow);
    }

    private static void ShowError()
    {
        ShowStatus("ERROR", ConsoleColor.Red);
    }

    /// <summary>
    /// Writes " [TEXT]" followed by a line break, colouring only the text and restoring the
    /// previous console colour afterwards. Callers write their message first with Console.Write so
    /// that the tag ends the same line.
    /// </summary>
    private static void ShowStatus(string text, ConsoleColor color)
    {
        Console.Write(" [");

        ConsoleColor previousColor = Console.ForegroundColor;
        Console.ForegroundColor = color;
        Console.Write(text);
        Console.ForegroundColor = previousColor;

        Console.WriteLine("]");
    }

    private static void Heading(string heading)
    {
        Console.WriteLine("--------------------------------------------------------------------");
        Console.WriteLine("{0}::", heading);
    }

    #endregion

    #region WCF Code
    /// <summary>
    /// Opens the given file as an exe configuration through a file map. It collects every endpoint
    /// of every service in the system.serviceModel section as address, binding and contract
    /// strings, in file order.
    /// </summary>
    private static List<RegistrarEndpointInfo> EnumRegistrarInfo(string WCFConfig)
    {
        ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
        configFile.ExeConfigFilename = WCFConfig;
        Configuration wcfConfig = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
        ServiceModelSectionGroup sectionGroup = ServiceModelSectionGroup.GetSectionGroup(wcfConfig);

        List<RegistrarEndpointInfo> endpoints = new System.Collections.Generic.List<RegistrarEndpointInfo>();
        foreach (ServiceElement se in sectionGroup.Services.Services)
        {
            foreach (ServiceEndpointElement sed in se.Endpoints)
            {
                endpoints.Add(new RegistrarEndpointInfo(sed.Address.ToString(), sed.Binding.ToString(), sed.Contract.ToString()));
            }
        }

        return endpoints;
    }
    #endregion

    #region Time
    /// <summary>
    /// Connects over WMI to the remote machine's root\cimv2 namespace and builds a DateTime from
    /// Win32_LocalTime; if several instances come back, the last one wins. Only format and overflow
    /// errors are swallowed, returning MinValue; connection errors propagate to the caller.
    /// </summary>
    private static DateTime GetRemoteTime(string remoteMachine)
    {
        DateTime remoteTime = DateTime.MinValue;

        try
        {

            // DCOM authenticates at the packet level, which is fast and does not disimpate trust
            ManagementScope scope = new ManagementScope("\\\\" + remoteMachine + "\\root\\cimv2");
            scope.Connect();

            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_LocalTime");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            foreach (ManagementObject obj in searcher.Get())
            {
                remoteTime = new DateTime(
                    Convert.ToInt32(obj["Year"]),
                    Convert.ToInt32(obj["Month"]),
                    Convert.ToInt32(obj["Day"]),
                    Convert.ToInt32(obj["Hour"]),
                    Convert.ToInt32(obj["Minute"]),
                    Convert.ToInt32(obj["Second"]));
            }
            return remoteTime;
        }
        catch (FormatException)
        { }
        catch (OverflowException)
        { }

        return remoteTime;
    }

    /// <summary>
    /// Asks the domain named by ShowMachine for its time of day through GetNetRemoteTOD. Win32 and
    /// argument failures are recorded as summary errors and return MinValue, which ShowTime treats
    /// as no time available.
    /// </summary>
    private static DateTime GetControllerTime()
      {
     
         GetNetRemoteTOD TOD = new GetNetRemoteTOD();
         DateTime ControllerTime = DateTime.MinValue ;

         try
         {
          ControllerTime = TOD.xNetRemoteTODate(m_computerDomain);
         }
         catch(System.ComponentModel.Win32Exception w32E)
         {
           Console.Write(AddToSummary("NetRemoteTOD from " + m_computerDomain + " failed! - Error: " + w32E.Message, DISPLAY_ERROR_TYPE_ERROR));
           ShowError();
           return ControllerTime;
         }
         catch (System.ArgumentException agExc)
         {
           Console.Write(AddToSummary("NetRemoteTOD from " + m_computerDomain + " failed! - Error: " + agExc.Message, DISPLAY_ERROR_TYPE_ERROR));
           ShowError();
           return ControllerTime;
         }

         return ControllerTime;
    }

   


    #endregion
    }
}
