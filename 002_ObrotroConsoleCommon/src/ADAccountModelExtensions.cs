/*
 * Builds readable labels for an ADAccountModel from its DisplayName, SamName, DnsName and Sid.
 * Each method falls back to the Sid when the preferred names are missing. A DisplayName that adds
 * something is paired with the identifying name as "Display (Id)", formatted with the current UI
 * culture.
 */
using System;
using System.Globalization;

namespace Obrotro.Console.Common
{
    public static class ADAccountModelExtensions
    {
        // Return user display name if set, otherwise SamName or SID
        public static string GetUserDisplayName(this ADAccountModel value)
        {
            // A non-null SamName takes this branch even when it is empty.
            if (value.SamName != null)
            {
                // A DisplayName equal to the Sid or SamName adds nothing, so only SamName is
                // shown; e.g. DisplayName "Ann" and SamName "ann1" give "Ann (ann1)".
                return (string.IsNullOrEmpty(value.DisplayName) || 
                        value.DisplayName == value.Sid || 
                        value.DisplayName == value.SamName)
                        ? value.SamName
                        : string.Format(CultureInfo.CurrentUICulture, "{0} ({1})", value.DisplayName, value.SamName);
            }
            else
            {
                return (string.IsNullOrEmpty(value.DisplayName) || value.DisplayName == value.Sid)
                        ? value.Sid
                        : string.Format(CultureInfo.CurrentUICulture, "{0} ({1})", value.DisplayName, value.Sid);
            }
        }

        // Return DnsName if set, otherwise SID
        public static string GetMachineDisplayName(this ADAccountModel value)
        {
            // An empty DnsName is returned as is; only null falls back to the Sid.
            return (value.DnsName ?? value.Sid);
        }

        // Return account display name if set, DnsName if set, or SamName if set, or SID
        public static string GetDisplayName(this ADAccountModel value)
        {
            // An empty DnsName falls back to SamName, which may itself be null and so leads to the
            // Sid below.
            var name = string.IsNullOrEmpty(value.DnsName) ? value.SamName : value.DnsName;

            return (name == null)
                    ? value.Sid
                    : (string.IsNullOrEmpty(value.DisplayName))
                        ? name
                        : string.Format(CultureInfo.CurrentUICulture, "{0} ({1})", value.DisplayName, name);
        }
    }
}
