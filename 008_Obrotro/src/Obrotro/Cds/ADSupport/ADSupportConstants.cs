/*
 * Holds the fixed names, keywords and numeric codes that the AD support classes use to bind to and
 * search the directory. The strings are LDAP path prefixes, relative names of the base OU's
 * children, schema class and attribute names, and keyword values that service connection points
 * must carry. The integers are group-type flags and error codes returned by directory calls.
 */
using System;
using System.DirectoryServices;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace Obrotro.Cds.ADSupport
{
    /// <summary>
    /// Constants used in ADSupport.
    /// </summary>
    public class ADSupportConstants
    {
        #region Constants

        /// <summary>
        /// Prefixed both to "&lt;GUID=...&gt;" binding strings and to fully qualified "domain/DN"
        /// paths.
        /// </summary>
        internal const string LdapPrefix = "LDAP://";

        internal const string OrganizationalUnitSchemaClassName = "organizationalUnit";

        /// <summary>
        /// Relative names like this are passed to Children.Find on the base OU, so they include the
        /// "CN=" part.
        /// </summary>
        internal const string FarmScpCommonName = "CN=Farm SCP";

        internal const string ScpSchemaClassName = "serviceConnectionPoint";

        internal const string ServersGroupCommonName = "CN=Controllers";

        internal const string GroupSchemaClassName = "group";

        internal const string RegistrationServicesCommonName = "CN=RegistrationServices";

        internal const string ContainerSchemaClassName = "container";

        internal const string SamAccountName = "sAMAccountName";

        internal const string DnsHostName = "dNSHostName";

        internal const string ServicePrincipalName = "servicePrincipalName";

        internal const string SidProperty = "objectSid";

        internal const string GroupType = "groupType";

        internal const string OUPropertyName = "ou";

        internal const string XenDesktopGuidKeyword = "54AFB4D3-4736-881E-421C4DA1EAAC";

        internal const string XenDesktopKeyword = "XenDesktop";

        /// <summary>
        /// VerifyBaseOUStructure strips this prefix from a Farm SCP keyword to get the farm name,
        /// and FindControllers writes the same literal when building its filter.
        /// </summary>
        internal const string FarmKeywordPrefix = "XDFarm:";

        internal const string ObrotroVendorGuidKeyword = "CC071D3E-773B-A7C1-BC8979313FAE";

        internal const string ObrotroKeyword = "Obrotro Systems Inc";

        internal const string DesktopServerGuidKeyword = "0A1988B8-9B6F-4CA0-BBA4-6C7BD4D020B4";

        internal const string ControllersGroupName = "Controllers";

        internal const string ServersContainerName = "RegistrationServices";

        internal const string ControllerScpClassName = "DDCRegistrar"; 

        internal const string DNProperty = "distinguishedName";

        internal const string ServersGroupGuidValue = "ControllersGroupGuid";

        internal const string ServersGroupKeyPath = @"Software\Obrotro\ADConfig";

        internal const Int32 ObjectAlreadyExists = unchecked((Int32)0x80071392);

        /// <summary>
        /// Combines GlobalGroupType with SecurityEnabled: 0x2 | 0x80000000 = 0x80000002. unchecked
        /// is needed because the value exceeds Int32.MaxValue.
        /// </summary>
        internal const Int32 GlobalSecurityGroupType = unchecked((Int32)0x80000002);

        internal const Int32 GlobalGroupType = 2;

        internal const Int32 LocalGroupType = 4;

        internal const Int32 LocalSecurityGroupType = unchecked((Int32)0x80000004);

        internal const Int32 SecurityEnabled = unchecked((Int32)0x80000000);

        /// <summary>
        /// This is a copy of HRESULT, which is defined as 
        /// #define HRESULT_FROM_WIN32(x) ((HRESULT)(x) <= 0 ? ((HRESULT)(x)) : ((HRESULT) (((x) & 0x0000FFFF) | (FACILITY_WIN32 << 16) | 0x80000000)) ) 
        /// </summary>
        public const Int32 DomainNotExistOrCannotBeContacted = unchecked((Int32)0x8007054B);

        #endregion Constants
    }
}
