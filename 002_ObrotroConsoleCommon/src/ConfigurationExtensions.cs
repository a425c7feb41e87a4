/*
 * Reads appSettings values from a Configuration object by exact, case-sensitive key, returning a
 * caller-supplied default when the key is absent. The boolean and integer readers both call
 * GetAppSetting with a null default, so null means the key is missing, and a value that cannot be
 * parsed also falls back to the default.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.Console.Common
{
    /// <summary>
    ///     Extension methods for applications
    /// </summary>
    public static class ConfigurationExtensions
    {
        public static string GetAppSetting(this Configuration appConfig, string key, string defaultValue)
        {
            // The first element whose key matches ordinally wins; a missing key gives
            // defaultValue, which may itself be null.
            KeyValueConfigurationElement setting = appConfig.AppSettings.Settings.OfType<KeyValueConfigurationElement>().FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.Ordinal));
            return setting != null ? setting.Value : defaultValue;
        }

        public static bool GetBooleanAppSetting(this Configuration appConfig, string key, bool defaultValue)
        {
            string value = appConfig.GetAppSetting(key, null);
            if (value == null)
            {
                return defaultValue;
            }

            bool booleanValue;
            if (bool.TryParse(value, out booleanValue))
            {
                return booleanValue;
            }

            int integerValue;
            // Numeric fallback: "0" gives false, while "1" or "-5" gives true; "yes" fails both
            // parses and returns defaultValue.
            if (int.TryParse(value, out integerValue))
            {
                return integerValue != 0;
            }

            return defaultValue;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "integer")]
        public static int GetIntegerAppSetting(this Configuration appConfig, string key, int defaultValue)
        {
            string value = appConfig.GetAppSetting(key, null);
            if (value == null)
            {
                return defaultValue;
            }

            int integerValue;
            if (int.TryParse(value, out integerValue))
            {
                return integerValue;
            }

            // Any other string e.g. "false"?
            return defaultValue;
        }
    }
}
