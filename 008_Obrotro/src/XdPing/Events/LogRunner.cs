/*
 * Runs WMI queries against the cimv2 namespace of a local or remote machine and prints the results
 * to the console. Connect must be called first, since both query methods read the scope it stores;
 * QurryOSVersion runs a caller-supplied query and prints operating-system properties, and
 * QueryEventLog lists entries of one event log.
 */
using System;
using System.Management;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;

namespace XdPing.Events
{
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class LogRunner
    {
        private ManagementScope managementScope;
        

        public void Connect(string serverName)
        {
            try
            {
                ConnectionOptions connectionOpts = new ConnectionOptions();
                connectionOpts.Impersonation = ImpersonationLevel.Impersonate;
                connectionOpts.EnablePrivileges = true;

                // Set up for WMI remote connection
                string connectionString;
                // An empty name selects the local namespace; a null name throws inside the try and
                // reaches the caller as the wrapped Exception.
                if (serverName.Length == 0)
                {
                    connectionString = "root\\cimv2";
                }
                else
                {
                    connectionString = string.Format(@"\\{0}\root\cimv2", serverName);
                }


                managementScope = new ManagementScope(connectionString, connectionOpts);
                managementScope.Connect();

            }
            catch (Exception ex)
            {
                // Only the message survives; the original exception type and stack trace are not
                // kept.
                throw new Exception(string.Format("WMI exception: {0}", ex.Message));
            }
            
        }

        public void QurryOSVersion(string sQurry)
        {
             
            ObjectQuery osQuery = new ObjectQuery(sQurry);

            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(managementScope, osQuery))
            using (ManagementObjectCollection moc = mos.Get())
            {
                // Each returned object is read for csname, WindowsDirectory, Caption, Version and
                // Manufacturer, so the caller's query has to select from a class exposing those
                // properties, such as Win32_OperatingSystem.
                foreach (ManagementObject mo in moc)
                {
                    System.Console.WriteLine("Computer Name : {0}", mo["csname"]);
                    System.Console.WriteLine("Windows Directory : {0}", mo["WindowsDirectory"]);
                    System.Console.WriteLine("Operating System: {0}", mo["Caption"]);
                    System.Console.WriteLine("Version: {0}", mo["Version"]);
                    System.Console.WriteLine("Manufacturer : {0}", mo["Manufacturer"]);
                }
            }
        }

        public void QueryEventLog(string sLogName)
        {
            EnumerationOptions enumOp = new EnumerationOptions();
            // Results are fetched from WMI in batches of up to 1000 objects.
            enumOp.BlockSize = 1000;
            // Escapes backslashes and single quotes for the WQL string literal, so "a'b" becomes
            // "a\'b"; null is treated as an empty name.
            string safeLogName = (sLogName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            // Only events from the named log whose category is 2 are returned.
            SelectQuery selectQuery = new SelectQuery("select CategoryString,TimeGenerated, User, Type from Win32_NtLogEvent where Logfile ='" + safeLogName + "' and category = 2");
            using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(this.managementScope, selectQuery, enumOp))
            {
                string log;
                foreach (ManagementObject ntEvent in objSearcher.Get())
                {                
                    log = string.Format("{0} - {1} - {2}", ntEvent["Type"],  ntEvent["CategoryString"], ntEvent["User"]); 
                    Console.WriteLine(log); 
                }
            }

        }
    }
}
