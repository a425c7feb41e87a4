/*
 * Console entry point that gathers database diagnostics from the machine's registry and DSN files.
 * Main first calls GetDSNInfo, which reads a driver name and DSN file path from the registry and
 * reads server and database through IniFile. GetDSNInfo writes those values to a DSN CSV and
 * returns a connection string only for the imasql.dll driver. With that string, Main runs every
 * query through DSInfo and then GetLHCSize, which records the size of the file named in a second
 * DSN file. Every file is written to the assembly's directory, and the DSN and LHC files are
 * prefixed with the host name from GetFQDN.
 */
using System;
using Microsoft.Win32;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net;
using System.Diagnostics;
using System.Linq;
using System.Text;


namespace XADSInfo
{
    class Program
    {

        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");

        /// <summary>
        /// When the driver is unsupported, Main does nothing after GetDSNInfo returns, so only the
        /// DSN CSV is produced. A failing query inside DSInfo ends the process before GetLHCSize
        /// runs.
        /// </summary>
        static void Main(string[] args)
        {
            trace.TraceEvent(TraceEventType.Start, 0, "XADSInfo ->Main started " + AppVersion());
            Console.WriteLine("XADSInfo v" + AppVersion());

            string strConnection = null;
            string strdbname = null;
            long lhc_size = 0;

            strConnection = GetDSNInfo(out strdbname);
            if (strConnection != null)
            {
                Console.WriteLine("Getting Database Information");
                DSInfo ds = new DSInfo(strdbname, strConnection);
                lhc_size = GetLHCSize();
                Console.WriteLine("LHC Size is currenty = {0}", lhc_size.ToString());




            }


        }

        private static void ParseCommandLine(string[] args)
        {
            if (args.Length > 2)
            {
                   
             }

        }
        private static void DisplayHelp(string[] args)
        {

           


            Console.WriteLine("XADSInfo :" + AppVersion());
        }

        /// <summary>
        /// Returns the size in bytes of the file named by the DBQ key of the LHC DSN file, or 0
        /// when that file can't be read. The LHC CSV is written only when the size was read.
        /// </summary>
        private static long GetLHCSize()
        {
            long lhc_size = 0;
            string lhc_path = null;
            string lhcRegKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\IMA\LHCDatasource";
            string dsnlocalhc = (string)Registry.GetValue(lhcRegKeyPath, "DataSourceName", null);
            trace.TraceEvent(TraceEventType.Verbose, 0, "Driver = {0}", dsnlocalhc);
            IniFile ini = new IniFile(dsnlocalhc);
            // IniReadValue returns an empty string for a missing key.
            lhc_path = ini.IniReadValue("ODBC", "DBQ");
            try
            {
                // An empty or missing path throws here, and the catch leaves the size at 0 and
                // writes no LHC CSV.
                FileInfo f = new FileInfo(lhc_path);
                lhc_size = f.Length;
                WriteLHCInfo(lhc_path, lhc_size);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                Console.WriteLine(ex.Message);
                               
            }
            return lhc_size;
        }
        /// <summary>
        /// Returns a connection string, or null when the driver is unsupported. The database name
        /// is returned through dbname in either case.
        /// </summary>
        private static string GetDSNInfo(out string dbname)
        {
            string strConnection=null;
            string regKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\IMA";
            string imaDriver = (string)Registry.GetValue(regKeyPath, "DatabaseDriver", null) ?? "";
            string db_Name = null;
            string db_Server = null;
            string db_driver = null;
            string db_failover = null;
            Console.WriteLine("Driver = {0}", imaDriver);
            trace.TraceEvent(TraceEventType.Verbose, 0, "Driver = {0}", imaDriver);
            string dsn = (string)Registry.GetValue(regKeyPath, "DataSourceName", null);
            // The DataSourceName registry value is used as the path of an INI-format DSN file, and
            // the ODBC section keys below are read from it.
            IniFile ini = new IniFile(dsn);
            db_Name = ini.IniReadValue("ODBC", "DATABASE");            
            db_Server = ini.IniReadValue("ODBC", "SERVER");
            db_driver = ini.IniReadValue("ODBC", "DRIVER");
            db_failover = ini.IniReadValue("ODBC", "Failover_Partner");

            string log_info = string.Format("DB_Name :{0}  DB_Server:{1} DB_Driver:{2} DB_FailOver_Partner:{3}",
                                db_Name, db_Server, db_driver, db_failover);
            
            Console.WriteLine(log_info);
            trace.TraceEvent(TraceEventType.Start, 0, "GetDSNInfo"+log_info);
            dbname = db_Name;
            // An absent DatabaseDriver registry value is read as an empty, unsupported driver.
            WriteDSNInfo(imaDriver.ToLower(), db_Server, db_Name, db_driver, db_failover);
            // The comparison is case-insensitive through ToLower, so IMASQL.DLL also matches. Any
            // other driver leaves strConnection null, and Main then skips the queries.
            if (imaDriver.ToLower() == "imasql.dll")
            {
                // Integrated Security connects as the Windows account running the process. The
                // failover partner read above is logged and written to the CSV but is not added to
                // the connection string.
                strConnection = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True", db_Server, db_Name);
            }
            else
            {
                Console.WriteLine("Unsupported IMA DS DRIVER {0}", imaDriver);
                trace.TraceEvent(TraceEventType.Error, 0, "Unsupported IMA DS DRIVER "+imaDriver);
            }
            return strConnection;
        }

        /// <summary>
        /// Writes a two-line CSV with a fixed header and one row of the given values, joined by
        /// commas as they are.
        /// </summary>
        private static void WriteDSNInfo(string imadriver, string db_server, string db_name, string db_driver, string db_failover)
        {
            string fqdn = GetFQDN();
            StreamWriter sw;
            string row1 = "imadriver,db_server,db_name,db_driver,db_failover";
            try
            {
                Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string mypath = executingAssembly.Location;
                string directory = Path.GetDirectoryName(mypath) + "\\";
                // The file name is prefixed with the FQDN, so output from different hosts gets
                // different names.
                sw = System.IO.File.CreateText(directory + fqdn + "_DSN.csv");
                sw.WriteLine(row1);
                string row2 = string.Format("{0},{1},{2},{3},{4}", imadriver, db_server, db_name, db_driver, db_failover);
                sw.WriteLine(row2);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                Console.WriteLine(ex.Message);
            }

        }
        private static void WriteLHCInfo(string lhc_path, long lhc_size)
        {
            string fqdn = GetFQDN();
            StreamWriter sw;
            string row1 = "lhc_path,lhc_size";
            try
            {
                Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string mypath = executingAssembly.Location;
                string directory = Path.GetDirectoryName(mypath) + "\\";
                sw = System.IO.File.CreateText(directory + fqdn + "_LHC.csv");
                sw.WriteLine(row1);
                string row2 = string.Format("{0},{1}",lhc_path,lhc_size);
                sw.WriteLine(row2);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                Console.WriteLine(ex.Message);
            }

        }
        /// <summary>
        /// Appends the DNS domain to the host name unless the host name already contains it. For
        /// example, host srv1 with domain corp.local gives srv1.corp.local. An empty domain is
        /// contained in any string, so in that case the bare host name is returned.
        /// </summary>
        public static string GetFQDN()
        {
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = Dns.GetHostName();
            string fqdn = null;
            if (!hostName.Contains(domainName))
                fqdn = hostName + "." + domainName;
            else
                fqdn = hostName;
            return fqdn;
        }

        private static string AppVersion()
        {
            string appversion = string.Empty;
            // Only the major and minor parts of the assembly version are shown; build and revision
            // are dropped.
            int majorVer =  Assembly.GetExecutingAssembly().GetName().Version.Major;
            int minorVer = Assembly.GetExecutingAssembly().GetName().Version.Minor;
            // Example: major 1 and minor 10 give "1.10".
            appversion=majorVer + "." + minorVer;

            return appversion;
        }
    
   
   
    }

    /// <summary>
    /// Reads and writes keys in one INI-format file through the Win32 private profile functions.
    /// The file path is fixed at construction.
    /// </summary>
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
            int size, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        public string IniReadValue(string Section, string Key)
        {
            // The buffer holds 255 characters including the terminating null, so longer values
            // come back cut to 254. A missing file, section or key yields the empty default.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();

        }
    }
 
}
