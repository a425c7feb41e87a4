/*
 * Looks up an Active Directory farm by its GUID, passing itself and a group GUID read from the
 * local machine registry to ADFarm.FromGuid, and keeps the result as the one farm it holds. Each
 * new lookup disposes the previous farm, and disposing the provider disposes the current one.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security.Principal;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// <c>ADProvider</c> represents a class enabling AD farm discovery.
    /// </summary>
    internal class ADProvider : IADSupportProvider
    {
        /// <summary>
        /// Holds the farm from the last lookup; each lookup disposes and replaces it, and a failed
        /// lookup sets it to null.
        /// </summary>
        private ADFarm m_farm;

        public ADProvider()
        {
        }

        ~ADProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path releases the farm; the finalizer passes false and leaves
        /// m_farm untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_farm != null)
            {
                m_farm.Dispose();
                m_farm = null;
            }
        }

        public IADFarm FindFarmByGuid(string farmGuid)
        {
            // Empty GUIDs are rejected with ArgumentNullException, the same as null.
            if (String.IsNullOrEmpty(farmGuid))
            {
                throw new ArgumentNullException("farmGuid");
            }

            if (this.m_farm != null)
            {
                this.m_farm.Dispose();
            }

            try 
            { 
                // Lookup failures that surface as ADSupportException or ArgumentNullException are
                // traced and turn into a null return; other exceptions propagate to the caller.
                this.m_farm = ADFarm.FromGuid(farmGuid, this, GetServersGroupGuid());
            }

            catch (ADSupportException ex)
            {
                Trace.WriteLine("Fail to find farm by guid " + ex.Message);
                this.m_farm = null;
            }
            catch (ArgumentNullException ex)
            {
                Trace.WriteLine("Fail to find farm by guid " + ex.Message);
                this.m_farm = null;
            }

            return this.m_farm;
        }
        internal static string GetServersGroupGuid()
        {
            const string WhiteListRegPathLocalM = @"Software\Obrotro\ADConfig";
            Console.WriteLine("GetServersGroupGuid: path = {0}, value = {1}", WhiteListRegPathLocalM, "ControllersGroupGuid");
            // Yields null when the key or the ControllersGroupGuid value is missing, or when the
            // stored value is not a string.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + WhiteListRegPathLocalM, "ControllersGroupGuid", null) as string;
        }
    }
}
