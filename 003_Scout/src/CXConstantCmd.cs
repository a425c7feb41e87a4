/*
 * Holds the fixed text that the scouting code builds its work from: PowerShell command lines,
 * registry keys and value names, file and UNC paths, winrm query fragments, format strings, and
 * the literal names and labels it writes or compares. Some entries are complete commands or paths.
 * Others are templates with {0} or {1} slots for string.Format, or fragments that a caller must
 * prefix, suffix or close. Nothing here holds state or depends on call order.
 */
namespace Scout
{
    /// <summary>
    /// Every member is const, so C# copies each value into the assemblies that use it at compile
    /// time, and changing a value means rebuilding those assemblies as well.
    /// </summary>
    public static class CXConstantCmd
    {
        /// <summary>
        /// Lists every Uninstall subkey, reads its properties, keeps entries whose Publisher
        /// matches the wildcard, and returns DisplayName and DisplayVersion. The next line does the
        /// same under Wow6432Node, where 32-bit installs on 64-bit Windows register.
        /// </summary>
        public const string StrGetObrotroInstalledComponents = @"(Get-ChildItem HKLM:\Software\Microsoft\Windows\CurrentVersion\Uninstall|foreach{get-itemproperty $_.pspath}|where {$_.Publisher -like 'Obrotro*'}|select DisplayName, DisplayVersion)";
        public const string StrGetObrotroInstalledComponentsx86 = @"(Get-ChildItem HKLM:\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall|foreach{get-itemproperty $_.pspath}|where {$_.Publisher -like 'Obrotro*'}|select DisplayName, DisplayVersion)";
        public const string StrGetConfigDBConnection = "Get-ConfigDBConnection";
        /// <summary>
        /// "ft -hide" is short for Format-Table -HideTableHeaders, so the output is the bare value
        /// with no header row. This line selects FarmName, while the next selects Name.
        /// </summary>
        public const string StrGetXAFarmName = "Get-XAFarm |select-object FarmName |ft -hide";
        public const string StrGetXAFarmNameOnly = "Get-XAFarm |select-object Name |ft -hide";
        public const string StrGetBrokerName = "Get-BrokerSite |select-object name |ft -hide";
        public const string StrGetZoneInfo = "Get-XAZone|Get-XAServer|Select ServerName, ZoneNAMe";
        public const string StrGetBrokerCatUidSession = "Get-BrokerCatalog |select-object Uid, SessionSupport";
        public const string StrGetXAServer = "get-xaserver |select-object ServerName, ObrotroVersion";
        public const string StrGetXAServerVersion = "Get-XAServer |select ObrotroVersion|format-table -hide ";
        public const string StrGetXAServerOnly = "Get-XAServer";
        public const string StrGetBrokerController = "get-brokercontroller |select-object DNSName, ControllerVersion";
        public const string StrGetBrokerControllerVersion = "Get-BrokerController|Select ControllerVersion|format-table -hide";
        /// <summary>
        /// A template: {0} must be filled with the record cap, for example
        /// string.Format(StrGetBrokerDesktopUid, 500) gives "Get-BrokerDesktop -MaxRecordCount 500|
        /// select-object ...".
        /// </summary>
        public const string StrGetBrokerDesktopUid = "Get-BrokerDesktop -MaxRecordCount {0}| select-object DNSName, OSVersion, LastConnectionUser, AgentVersion, CatalogUid";
        public const string StrGetPSSnapin = "Get-PSSnapin -registered |Select-object name |ft -hide";
        public const string StrGetBrokerSite = "Get-BrokerSite|Select ConfigurationServiceGroupUid|format-table -hide";
        public const string StrGetXdhf = @"(Get-ItemProperty HKLM:\Software\Obrotro\XenDesktop\Hotfixes)";
        public const string StrGetXdhFx86 = @"(Get-ItemProperty HKLM:\Software\Wow6432Node\Obrotro\XenDesktop\Hotfixes)";
        /// <summary>
        /// Unlike the HKLM: strings above, these two paths carry no hive prefix, so the caller must
        /// open them under a base key itself.
        /// </summary>
        public const string StrGetUninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string StrGetUninstallx86 = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Begins with a backslash, so it is appended to a root directory that has no trailing
        /// separator.
        /// </summary>
        public const string StrVdaFile = @"\Obrotro\Virtual Desktop Agent\WorkstationAgent.exe";
        /// <summary>
        /// The LocalService temp folder in the older Documents and Settings profile layout; the
        /// next line is the ServiceProfiles layout used by later Windows versions.
        /// </summary>
        public const string StrLocalServiceTemp1 = @"c:\Documents and Settings\LocalService\Local Settings\Temp";
        public const string StrLocalServiceTemp2 = @"c:\Windows\ServiceProfiles\LocalService\AppData\Local\Temp";
        public const string StrAppRemoteScout = @"Apps\RemoteScout.exe";
        /// <summary>
        /// 104857600 equals 100 × 1024 × 1024.
        /// </summary>
        public const int DataSizeLimitRemote = 104857600;
        public const int Timeout = 120;
        public const string StrWinTemp = @"c:\Windows\Temp";
        public const string StrUpmConfigCheckPSFile = "UpmConfigCheck.ps1";
        public const string StrUpmProfileIniXD5 = @"c:\Program Files\Obrotro\User Profile Manager\UPMPolicyDefaults_V2Profile_all.ini";
        public const string StrUpmProfileIniXD7 = @"c:\Program Files\Obrotro\User Profile Manager\UPMPolicyDefaults_all.ini";
        public const string StrUpmPath = @"c:\Windows\System32\LogFiles\UserProfileManager";
        public const string StrUpmRegkey = @"SOFTWARE\Policies\Obrotro\UserProfileManager";
        public const string StrIMAhcmdbPath = @"Obrotro\Independent Management Architecture\Imalhc.mdb";
        public const string StrCtxPvdPath = @"c:\Program Files\Obrotro\personal vDisk\bin\ctxpvd.exe";
        /// <summary>
        /// Begins with a backslash, so it must follow a user hive root; the two entries differ only
        /// in the GUID subkey.
        /// </summary>
        public const string StrUserAssist1 = @"\Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{CEBFF5CD-ACE2-4F4F-9178-9926F41749EA}\Count";
        public const string StrUserAssist2 = @"\Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{75048700-EF1F-11D0-9888-006097DEACF9}\Count";
        public const string StrTracingModules = @"SYSTEM\CurrentControlSet\Control\Obrotro\Tracing\Modules";
        public const string StrRegPS = @"SOFTWARE\Microsoft\PowerShell";
        public const string StrSetPSExecutionPolicy = "Set-ExecutionPolicy unrestricted";
        public const string StrSetPSExecutionPolicyRemote = "Set-ExecutionPolicy remotesigned";
        /// <summary>
        /// {0} takes a drive letter without the colon, for example string.Format(StrBrokerExe, "C")
        /// gives "C:\Program Files\...\BrokerService.exe". The x86 variants point at Program Files
        /// (x86).
        /// </summary>
        public const string StrImaXADll = @"{0}:\Program Files\Obrotro\XenApp Commands\Obrotro.IMA.XenApp.dll";
        public const string StrImaXADllx86 = @"{0}:\Program Files (x86)\Obrotro\XenApp Commands\Obrotro.IMA.XenApp.dll";
        public const string StrBrokerExe = @"{0}:\Program Files\Obrotro\Broker\Service\BrokerService.exe";
        public const string StrBrokerExex86 = @"{0}:\Program Files (x86)\Obrotro\Broker\Service\BrokerService.exe";
        /// <summary>
        /// {0} takes a machine name, and the path goes through the c$ administrative share. It ends
        /// with a backslash so that a file name can be appended directly.
        /// </summary>
        public const string StrVdaPath = @"\\{0}\c$\Program Files\Obrotro\Virtual Desktop Agent\";
        /// <summary>
        /// winrm arguments with a leading space, so they are appended after the executable. The
        /// doubled quotes in this verbatim literal become single double quotes, and the doubled
        /// backslashes are WQL string escapes.
        /// </summary>
        public const string StrWinRMVda = @" enum wmicimv2/* -filter:""Select FileName, Version, FileSize From CIM_DataFile where Name='c:\\Program Files\\Obrotro\\Virtual Desktop Agent\\WorkstationAgent.exe'""";
        public const string StrGetXDController = "get-xdcontroller |select-object Name,Version";
        public const string StrGetXDControllerVersion = "Get-XDController|Select Version|format-table -hide";
        public const string StrGetVirtualDesktop = "Get-XdVirtualDesktop |select-object Name, AssignedUserName, AgentVersion";
        /// <summary>
        /// Wraps the status in a PSObject property so that Format-Table -HideTableHeaders prints
        /// only the value.
        /// </summary>
        public const string StrGetBrokerServiceStatus = "New-Object PSObject -Property @{Status = Get-BrokerServiceStatus}|ft -HideTableHeaders";
        public const string StrManifestFile = "Manifest.xml";
        public const string StrScoutCaptureInfo = "ScoutCaptureInfo";
        public const string StrScoutVersion = "ScoutVersion";
        public const string StrScoutUser = "ScoutUser";
        public const string StrScoutMode = "ScoutMode";
        public const string StrScoutServer = "ScoutServer";
        public const string StrUuid = "UUID";
        public const string StrUnknown = "Unknown";
        public const string StrPvs = "PVS";
        public const string StrXenApp = "XenApp";
        public const string StrXenDesktop = "XenDesktop";
        public const string StrProduct = "Product";
        public const string StrProductVersion = "ProductVersion";
        public const string StrUtcDate = "UTCDate";
        /// <summary>
        /// In .NET custom formats, T and Z are copied as literal characters and no conversion
        /// happens, so the caller must supply a time that is already UTC.
        /// </summary>
        public const string StrUtcDateFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public const string StrDate = "Date";
        /// <summary>
        /// A composite format for string.Format. hh is the 12-hour clock and tt is the AM/PM
        /// designator.
        /// </summary>
        public const string StrDateFormat = "{0:MM/dd/yyyy hh:mm:ss tt}";
        public const string StrComputer = "Computer";
        public const string StrName = "Name";
        public const string StrRole = "Role";
        public const string StrVersion = "Version";
        public const string StrMode = "Mode";
        public const string StrSingleUser = "SingleUser";
        public const string StrLocal = "Local";
        public const string StrCdfTrace = "cdf_trace";
        public const string StrCdfModules = "cdf_modules";
        public const string StrAll = "All";
        public const string StrSeleceted = "Selected";
        public const string StrNone = "None";
        public const string StrServerVda = "ServerVDA";
        public const string StrVda = "VDA";
        public const string StrXda7 = "Obrotro XenDesktop and XenApp 7.0";
        public const string StrXa7 = "Obrotro XenApp 7";
        public const string StrXD7 = "Obrotro XenDesktop 7.0";
        public const string StrBrokerService = "Obrotro Broker Service";
        public const string StrXA6 = "Obrotro XenApp 6.0";
        public const string StrXA65 = "Obrotro XenApp 6.5";
        public const string StrNTServicePath = @"C:\Windows\ServiceProfiles\NetworkService\CallHomeService";
        public const string StrNet4Client = @"Software\Microsoft\NET Framework Setup\NDP\v4\Client";
        public const string StrNet4Full = @"Software\Microsoft\NET Framework Setup\NDP\v4\Full";
        public const string StrNet35 = @"Software\Microsoft\NET Framework Setup\NDP\v3.5";
        /// <summary>
        /// A DMTF/CIM datetime: the seconds are followed by fixed zero microseconds and a zero
        /// minute offset, for example "{0:yyyyMMddHHmmss}" then ".000000-000".
        /// </summary>
        public const string StrEventFormat = "{0:yyyyMMddHHmmss}.000000-000";
        /// <summary>
        /// An open fragment: it ends inside a single-quoted WQL literal, so the caller must append
        /// the path, the closing single quote and the closing double quote.
        /// </summary>
        public const string StrCimDataFile = "wmicimv2/* -dialect:WQL -filter:\"Select * from Cim_DataFile where Path ='";
        /// <summary>
        /// A CSV header of five quoted columns; rows written under it need the same column order.
        /// </summary>
        public const string StrRegistryHeaderFormat = @"""RegistryPath"",""Path"",""Name"",""Kind"",""Value""";
        public const string StrRegCPDesktop = @"Control Panel\Desktop";
        public const string StrXddbDiagLog = "XDDBDiagLog.txt";
        public const string StrXadsInfoLog = "XADSInfoLog.txt";
        /// <summary>
        /// {0} is the machine and {1} the file name, for example ("srv1", "XDDBDiagLog.txt") gives
        /// \\srv1\c$\windows\temp\XDDBDiagLog.txt.
        /// </summary>
        public const string StrWinTempFilePath = @"\\{0}\c$\windows\temp\{1}";
        public const string StrUnknowSite = "Unknown Site";
        public const string StrUnknownFarm = "Unknown Farm";
        public const string StrUnknownSiteFarm = "Unknown Site-Farm";
        /// <summary>
        /// Unlike the hive-less paths above, this includes the HKEY_LOCAL_MACHINE root name. The
        /// next line holds the same text.
        /// </summary>
        public const string StrRegHklmCurrentVersion = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion";
        public const string StrRegCurrentVersion = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion";
        public const string StrProgramFilesDir = "ProgramFilesDir";
        /// <summary>
        /// The value name that holds the x86 Program Files folder; the space and parentheses are
        /// part of the name.
        /// </summary>
        public const string StrProgramFilesDirx86 = "ProgramFilesDir (x86)";
        public const string StrBrokerAgentExe = "BrokerAgent.exe";
        public const string StrWorkStationgAgentexe = "WorkStationAgent.exe";
        public const string StrBrokerAgentLog = @"c:\XDLogs\BrokerAgent.log";
        public const string StrWorkstationAgentLog = @"c:\XDLogs\WorkstationAgent.log";
        public const string StrADIdentityLog = @"c:\XDLogs\ADIdentity.log";
        public const string StrBrokerLog = @"c:\XDLogs\Broker.log";
        public const string StrConfigurationLog = @"c:\XDLogs\Configuration.log";
        public const string StrHostLog = @"c:\XDLogs\Host.log";
        public const string StrMCLog = @"c:\XDLogs\MachineCreation.log";
        public const string StrMachineIdentity = @"c:\XDLogs\MachineIdentity.log";
        public const string StrXDCloud = "XDCloud";
        public const string StrXDCloudClient = "Client";
        /// <summary>
        /// The trailing * makes Get-ItemProperty read every subkey under Snapin. The x86 variants
        /// repeat this under Wow6432Node, and the proxy checks also wildcard the PowerShell version
        /// key.
        /// </summary>
        public const string StrCheckPoshSnapin = @"(Get-ItemProperty HKLM:\Software\Obrotro\SDKProxy\Snapin\*)";
        public const string StrCheckPoshSnapinx86 = @"(Get-ItemProperty HKLM:\Software\Wow6432Node\Obrotro\SDKProxy\Snapin\*)";
        public const string StrCheckPoshProxy = @"(Get-ItemProperty HKLM:\Software\Microsoft\PowerShell\*\PowerShellSnapIns\Obrotro.Sdk.Proxy.*)";
        public const string StrCheckPoshProxyx86 = @"(Get-ItemProperty HKLM:\Software\Wow6432Node\Microsoft\PowerShell\*\PowerShellSnapIns\Obrotro.Sdk.Proxy.*)";
        public const string StrGetCwcAuth = "Get-CwcAuthentication";
    }
}
