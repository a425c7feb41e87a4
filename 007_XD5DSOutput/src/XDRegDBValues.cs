/*
 * Reads database connection strings from the registry and tests them. The constructor turns each
 * service subkey name into the full registry path of its connection settings. XDDbGetValues then
 * tests the controller connection and each service connection through DBHandler, and writes the
 * results as CSV to ControllerDbConnection.csv beside the executable. It also returns the CSV text
 * to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using XD5DSOutput;


namespace XD5DSOutput
{
    class XDRegDBValues
    {

        // For TRACING
        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");


        /// <summary>
        /// regkeys and svc_subkeys end up referencing the same array of full registry paths.
        /// </summary>
        private string[] regkeys;
        private string[] svc_subkeys;
        /// <summary>
        /// Opened by CreateOutputFile and closed by XDDbGetValues once the CSV is written.
        /// </summary>
        public StreamWriter Datalog;


        /// <summary>
        /// Returns null when the controller key or its ConnectionString value does not exist.
        /// </summary>
        public string XDGetDBConnection()
        {

            string XD5Path = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\DesktopServer\DataStore\Connections\Controller";

            string strConnection = (string)Registry.GetValue(XD5Path, "ConnectionString", null);
            return strConnection;
        }


        /// <summary>
        /// For a service subkey named Broker, the stored path becomes the XDServices path +
        /// "Broker" + "\DataStore\Connections", in the HKEY_LOCAL_MACHINE\... form that
        /// Registry.GetValue expects.
        /// </summary>
        public XDRegDBValues()
        {

            string subpath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\XDServices\";
            string subconnect = @"\DataStore\Connections";


            List<string> services = new List<string>();

            string servicepath = @"SOFTWARE\Obrotro\XDServices";


            using (RegistryKey service_subkey = Registry.LocalMachine.OpenSubKey(servicepath))
            {
                foreach (string s in service_subkey.GetSubKeyNames())
                {
                    services.Add(s);

                }
            }



            string[] serviceNames = services.ToArray();
            int count = 0;
            svc_subkeys = new string[serviceNames.Length];
            serviceNames.CopyTo(svc_subkeys, 0);

            foreach (string subkeyentry in svc_subkeys)
            {

                svc_subkeys[count] = subpath + subkeyentry + subconnect;
                count++;

            }


            regkeys = svc_subkeys;



        }

        private string resultstotext(bool passed)
        {

            if (passed)
                return "Passed";
            else
                return "Failed";

        }

        /// <summary>
        /// Builds one CSV row per connection: a header, the controller, then each service, with the
        /// status Passed, Failed or a note that no DSN was found. Any exception prints the message
        /// and returns an empty string.
        /// </summary>
        public string XDDbGetValues()
        {

            try
            {

                int count = 0;
                string csv = string.Empty;
                // Rows are separated by "\r\n\n", so the file has a blank line between records.
                string lineBreak = "\r\n\n";

                Console.WriteLine("Controller Database Connection settings" + lineBreak);


                DBHandler db = new DBHandler();

                string strDB = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\DesktopServer\DataStore\Connections\Controller", "ConnectionString", null);

                bool result = db.TestConnection(strDB, null);
                csv = "Service,DSN,Status";



                // Registry.GetValue returns "NOTFOUND" when the key exists but the value does not.
                csv = csv + lineBreak + "Controller," + (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\DesktopServer\DataStore\Connections\Controller", "ConnectionString", "NOTFOUND") + "," + resultstotext(result);




                string servicename = null;
                Console.WriteLine("Controller," + (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\DesktopServer\DataStore\Connections\Controller", "ConnectionString", "NOTFOUND") + "," + resultstotext(result));

                foreach (var item in svc_subkeys)
                {
                    // The start index skips the 11 characters of "XDServices\", and the length
                    // runs up to "\DataStore\Connections";
                    // "...XDServices\Broker\DataStore\Connections" yields "Broker".
                    servicename = regkeys[count].Substring(regkeys[count].IndexOf("XDServices") + 11, (regkeys[count].IndexOf(@"\DataStore\Connections") - (regkeys[count].IndexOf("XDServices") + 11)));

                    strDB = (string)Registry.GetValue(item, "ConnectionString", null);
                    // Services without a ConnectionString value are listed but not tested.
                    if(strDB != null) {
                    result = db.TestConnection(strDB, null);

                    Console.WriteLine(servicename + "," + (string)Registry.GetValue(item, "ConnectionString", "na") + " - " + resultstotext(result));

                    csv = csv + lineBreak + servicename + "," + (string)Registry.GetValue(item, "ConnectionString", "na") + "," + resultstotext(result);
                    }
                    else
                    {
                       Console.WriteLine(servicename + ",No DSN Found - DB Test Not Performed ");
                        
                        csv = csv + lineBreak + servicename + ",,No DSN Found - DB Test Not Performed ";
                    }
                    
                    count++;


                }


                // The file goes next to the executing assembly, not into the working directory.
                CreateOutputFile("ControllerDbConnection");
                Datalog.WriteLine(csv);

                Datalog.Flush();
                Datalog.Close();
                Console.WriteLine(lineBreak);
                return csv;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error {0} at {1}", ex.Message, ex.TargetSite);
                return string.Empty;
            }


        }

        /// <summary>
        /// Opens the named CSV file in the assembly's directory, overwriting any existing copy;
        /// failures are only traced and printed, leaving Datalog as it was.
        /// </summary>
        private void CreateOutputFile(string fileinfo)
        {

            trace.TraceEvent(TraceEventType.Information, 0, "Entering CreateOutputFile -" + fileinfo);

            try
            {

                // Get the file directory
                Assembly assembly = Assembly.GetExecutingAssembly();
                string FullFilename = assembly.Location;
                string pathName = Path.GetDirectoryName(FullFilename) + "\\";

                // Create the Output Data File
                this.Datalog = File.CreateText(pathName + fileinfo + ".csv");

                trace.TraceEvent(TraceEventType.Information, 0, "Exiting CreateOutputFile");



            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                Console.WriteLine(ex.Message);
            }



        }
    }
}
