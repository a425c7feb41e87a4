/*
 * Binds to a farm's base organizational unit in Active Directory by its object GUID, checks that
 * the unit holds the expected child objects, and finds the controllers published for the farm.
 * FromGuid validates its arguments and builds a GUID binding string. The private constructor turns
 * that string into a server-qualified path, binds to it, and runs VerifyBaseOUStructure, which
 * caches the registration container and servers group and reads the farm's friendly name from the
 * Farm SCP keywords. FindControllers needs that name for its search filter, so it works only on an
 * instance whose constructor completed. The three cached DirectoryEntry objects stay open until
 * Dispose closes them.
 */
using System;
using System.Text;
using System.Globalization;
using System.DirectoryServices;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// Represents an AD farm and holds all its objects as well.
    /// </summary>
    class ADFarm : IADFarm
    {
        private ADProvider m_provider;
        /// <summary>
        /// Root entry of the farm: parent for every Children.Find lookup and the search base for
        /// FindControllers.
        /// </summary>
        private DirectoryEntry m_baseOU;

        private DirectoryEntry m_serversContainer;

        private DirectoryEntry m_serversGroup;

        /// <summary>
        /// Text after the FarmKeywordPrefix in the Farm SCP keyword; for keyword "XDFarm:Sales" it
        /// holds "Sales".
        /// </summary>
        private string m_farmFriendlyName;

        #region Constructor/Destructor

        /// <summary>
        /// Creates an ADFarm instance given its base OU objectGuid
        /// </summary>
        /// <param name="baseOUGuid">Base OU guid</param>
        /// <param name="provider">ADProvider associated with this farm instance</param>
        /// <param name="serversGroupGuid"> guid of servers group.holds all registrar in it.</param>
        /// <returns> returns ADFarm instance </returns>
        public static ADFarm FromGuid(string baseOUGuid, ADProvider provider, string serversGroupGuid)
        {
            Console.WriteLine("baseOUGuid = {0}, serversGroupGuid = {1}", baseOUGuid, serversGroupGuid);
            // Both null and empty GUIDs are rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(baseOUGuid))
            {
                throw new ArgumentNullException("baseOUGuid");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            // no try catch - throw an exception
            String bindingString = String.Format(CultureInfo.InvariantCulture, @"{0}<GUID={1}>",
                                                 ADSupportConstants.LdapPrefix, baseOUGuid);

            return new ADFarm(bindingString, provider, serversGroupGuid);
        }

        private ADFarm(string bindingPath, ADProvider provider, string serversGroupGuid)
        {
            m_provider = provider;
            try
            {
                // RefreshCache forces the bind, so a bad GUID or unreachable directory fails here
                // as a COMException rather than on a later property read.
                m_baseOU = new DirectoryEntry(FullyQualifyBindingPath(bindingPath));
                m_baseOU.RefreshCache();

                // verify that baseOU has all of the required children.
                VerifyBaseOUStructure(serversGroupGuid);
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                // Only COM errors are wrapped here. An ADSupportException from
                // VerifyBaseOUStructure passes through unchanged and keeps its own error code.
                // No instance is returned to dispose, so the entries bound so far are closed.
                Dispose(true);
                throw new ADSupportException(ADSupportError.InvalidBaseOU, bindingPath, comEx);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        private static string FullyQualifyBindingPath(string bindingPath)
        {
            using (DirectoryEntry entry = new DirectoryEntry(bindingPath))
            {
                string dn = entry.Properties[ADSupportConstants.DNProperty].Value.ToString().ToLowerInvariant();
                string[] dnComponents = dn.Split(new string[] { "dc=" }, StringSplitOptions.None);
                StringBuilder dns = new StringBuilder();
                for (int i = 1; i < dnComponents.Length; i++)
                {
                    if (dns.Length != 0)
                    {
                        dns.Append(".");
                    }

                    // TrimEnd drops the comma that separated this component from the next one.
                    dns.Append(dnComponents[i].TrimEnd(','));
                }

                string fullyQualifiedPath = String.Format(CultureInfo.InvariantCulture, "{0}{1}/{2}", ADSupportConstants.LdapPrefix, dns, dn);
                return fullyQualifiedPath;

            }
        }


        /// <summary>
        /// Destructor.
        /// </summary>
        ~ADFarm()
        {
            // The finalizer passes false, so managed DirectoryEntry objects are not touched from
            // the finalizer thread; they are closed only through Dispose().
            Dispose(false);
        }

        /// <summary>
        /// Disposes COM objects held by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected Dispose (strictly for governing access to the underlying resources)
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // All three entries are non-null for any instance the constructor returned, because
            // Find and the GUID bind either succeed or throw. A failing constructor calls this
            // with only those bound so far.
            if (disposing)
            {
                m_serversGroup?.Close();
                m_serversGroup = null;

                m_serversContainer?.Close();
                m_serversContainer = null;

                m_baseOU?.Close();
                m_baseOU = null;
            }
        }

        #endregion Constructor/Destructor

        #region Methods

        public IList<ADControllerInfo> FindControllers()
        {
            List<ADControllerInfo> controllers = new List<ADControllerInfo>();
            using (DirectorySearcher searcher = new DirectorySearcher(m_baseOU))
            {
                // A non-zero PageSize makes the search paged, so results beyond the server's
                // per-query size limit are still returned.
                searcher.PageSize = 1000;
                // Must use the same prefix that VerifyBaseOUStructure strips with
                // FarmKeywordPrefix. The name is escaped as an LDAP filter value (RFC 4515).
                string farmKeyword = "XDFarm:" + m_farmFriendlyName.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
                // All three keywords must be present on the same serviceConnectionPoint for it to
                // match.
                searcher.Filter = "(&" +
                                      "(objectCategory=serviceConnectionPoint)" +
                                      "(keywords=" + ADSupportConstants.ObrotroVendorGuidKeyword + ")" +
                                      "(keywords=" + ADSupportConstants.DesktopServerGuidKeyword + ")" +
                                      "(keywords=" + farmKeyword + ")" +
                                  ")";
                searcher.SearchScope = SearchScope.Subtree;

                using (SearchResultCollection search = searcher.FindAll())
                {
                    foreach (SearchResult res in search)
                    {
                        // The default constructor starts each controller with empty name and DNS
                        // strings and an empty endpoint list.
                        ADControllerInfo controller = new ADControllerInfo();
                        if (res.Properties.Contains("url"))
                        {
                            // Only the first value of the url attribute is parsed, and its XML
                            // endpoints replace the list.
                            controller.ControllerRegistrarInfo.Clear();
                            controller.ControllerRegistrarInfo.AddRange(StringToRegistrarEndpointInfoList(res.Properties["url"][0].ToString()));
                        }

                        try
                        {
                            String ldapPath = String.Format(CultureInfo.InvariantCulture, @"{0}<GUID={1}>", ADSupportConstants.LdapPrefix, res.Properties["name"][0].ToString());
                            using (DirectoryEntry entry = new DirectoryEntry(ldapPath))
                            {
                                entry.RefreshCache();


                                // entry.Name is the relative name such as "CN=DDC01"; Substring(3)
                                // drops the "CN=" to leave "DDC01".
                                controller.ControllerName = entry.Name.ToString().Substring(3);
                                controller.ControllerDN = entry.Properties["distinguishedName"].Value.ToString();
                                controller.ControllerDns = entry.Properties["dNSHostName"].Value.ToString();
                            }
                            // A controller is added only after its entry binds and all three
                            // properties are read. A DirectoryServicesCOMException skips that SCP,
                            // while other exceptions leave the method.
                            controllers.Add(controller);
                        }

                        catch (DirectoryServicesCOMException)
                        { }
                    }
                }

            }
            return controllers;
        }


        /// <summary>
        /// Deserializes the url text as an XmlSerializer list of RegistrarEndpointInfo, whose
        /// default root element is ArrayOfRegistrarEndpointInfo. Null or empty input yields an
        /// empty list, and a malformed document throws from Deserialize to the caller.
        /// </summary>
        static private IList<RegistrarEndpointInfo> StringToRegistrarEndpointInfoList(String endpointXml)
        {
            List<RegistrarEndpointInfo> endpoints = new List<RegistrarEndpointInfo>();

            if (!string.IsNullOrEmpty(endpointXml))
            {
                XmlSerializer EndPointInfoSerializer = new XmlSerializer(typeof(List<RegistrarEndpointInfo>));
                using (TextReader endpointReader = new StringReader(endpointXml))
                {
                    try
                    {
                        endpoints = (List<RegistrarEndpointInfo>)EndPointInfoSerializer.Deserialize(endpointReader);
                    }
                    catch (Exception )
                    {
                        throw;
                    }
                }

                return endpoints;
            }
            return endpoints;
        }

        private void VerifyBaseOUStructure(string serversGroupGuid)
        {
            // Holds the name of the child being looked up, so a failure reports which object was
            // missing.
            string childEntryName = String.Empty;

            try
            {
                // look for registration services container and cache it
                if (m_serversContainer == null)
                {
                    childEntryName = ADSupportConstants.RegistrationServicesCommonName;
                    // Children.Find throws DirectoryServicesCOMException when no such child
                    // exists; the catch below turns that into InvalidBaseOUStructure.
                    m_serversContainer = m_baseOU.Children.Find(childEntryName);
                    m_serversContainer.RefreshCache();
                }


                //look for Controllers group and cache it
                if (m_serversGroup == null)
                {
                    // Without a GUID the group is found by its common name under the base OU. Any
                    // non-null GUID, even an empty one, is bound directly and need not sit under
                    // the base OU.
                    if (serversGroupGuid == null)
                    {
                        childEntryName = ADSupportConstants.ServersGroupCommonName;
                        m_serversGroup = m_baseOU.Children.Find(childEntryName);
                    }
                    else
                    {
                        String bindingString = String.Format(CultureInfo.InvariantCulture, @"{0}<GUID={1}>",
                                                   ADSupportConstants.LdapPrefix, serversGroupGuid);
                        m_serversGroup = new DirectoryEntry(bindingString);
                    }
                    // Forces the bind so a wrong GUID fails inside this try block.
                    m_serversGroup.RefreshCache();
                }


                // Find the farm SCP and check if it has all required keywords.
                using (DirectoryEntry farmScp = m_baseOU.Children.Find(ADSupportConstants.FarmScpCommonName))
                {
                    PropertyValueCollection keywords = farmScp.Properties["keywords"];
                    if (!keywords.Contains(ADSupportConstants.XenDesktopGuidKeyword))
                    {
                        throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, null);
                    }
                    if (!keywords.Contains(ADSupportConstants.XenDesktopGuidKeyword))
                    {
                        throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, null);
                    }
                    if (!keywords.Contains(ADSupportConstants.ObrotroVendorGuidKeyword))
                    {
                        throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, null);
                    }
                    if (!keywords.Contains(ADSupportConstants.ObrotroVendorGuidKeyword))
                    {
                        throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, null);
                    }

                    bool foundFarmKeyword = false;
                    // The first keyword starting with the prefix supplies the friendly name; later
                    // matches are ignored.
                    for (int i = 0; i < keywords.Count; i++)
                    {
                        string keyword = keywords[i] as string;
                        if (keyword.StartsWith(ADSupportConstants.FarmKeywordPrefix))
                        {
                            m_farmFriendlyName = keyword.Substring(ADSupportConstants.FarmKeywordPrefix.Length);
                            foundFarmKeyword = true;
                            break;
                        }
                    }

                    if (!foundFarmKeyword)
                    {
                        throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, null);
                    }
                }
            }
            catch (System.DirectoryServices.DirectoryServicesCOMException ex)
            {
                // Wrapping here means the constructor's COMException handler never sees these
                // errors, so they surface with InvalidBaseOUStructure instead of InvalidBaseOU.
                throw new ADSupportException(ADSupportError.InvalidBaseOUStructure, childEntryName, ex);
            }

        }
        #endregion Methods
    }
}
