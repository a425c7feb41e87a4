using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Obrotro.Console.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a string up, and "joins" each character with a specified separator
        /// </summary>
        /// <param name="value">the string to split up</param>
        /// <param name="separator">the string to join the characters up with</param>
        /// <returns>the joined string</returns>
        public static string SplitAndJoin(this string value, string separator)
        {
            // Puts the separator between characters. For example, "abc" with "-" gives "a-b-c". A
            // null value throws.
            return string.Join(separator, value.Select(c => c.ToString(CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>
        /// Returns the trimmed string, or empty string if null
        /// </summary>
        /// <param name="value">the string to trim</param>
        /// <returns>the trimmed string</returns>
        public static string NullSafeTrim(this string value) 
        {
            return null != value ? value.Trim() : string.Empty;
        }

        /// <summary>
        /// Returns a pooled string from the pool.
        /// 
        /// Returns the string itself if it cannot be pooled.
        /// </summary>
        /// <param name="value">the string to look up</param>
        /// <param name="pool">the pool to look the string up in</param>
        /// <returns>the pooled string</returns>
        // ReSharper disable MemberCanBePrivate.Global
        public static string PoolLookup(this string value, StringPool pool)
        {
            // When the value or the pool is null, the value is returned unchanged.
            return null == value || null == pool ? value : pool.Lookup(value);
        }
        // ReSharper restore MemberCanBePrivate.Global

        /// <summary>
        /// Removes a set of characters from a string
        /// </summary>
        /// <param name="value">the original string</param>
        /// <param name="charactersToRemove">the characters to remove from the originial string</param>
        /// <returns>the string without the removed characters</returns>
        public static string RemoveCharacters(this string value, string charactersToRemove)
        {
            var ret = value;
            // Removes each character in turn, one Replace per character; a null value or a null
            // charactersToRemove throws.
            charactersToRemove.ForEach(c => ret = ret.Replace(c.ToString(CultureInfo.InvariantCulture), String.Empty));
            return ret;
        }

        /// <summary>
        /// Determines if the string is intended to be a wildcard pattern
        /// </summary>
        /// <param name="target">the string to examine</param>
        /// <returns>true if the string contains a wildcard character</returns>
        public static bool IsWildcardPattern(this string target)
        {
            return target.Contains('*') || target.Contains('?');
        }

        /// <summary>
        /// Determines if a string, regex equivlanece, matches
        /// </summary>
        /// <param name="target">the string to match</param>
        /// <param name="pattern">the pattern, optionally containing wildcards</param>
        /// <returns>true if the string matches the pattern</returns>
        public static bool IsWildcardMatch(this string target, string pattern)
        {
            if (pattern.IsWildcardPattern())
            {
                // Every regex metacharacter is escaped but the wildcards, and the regex is anchored, so
                // like the plain comparison below it matches the whole name: "a*" matches "ab", not "xay".
                var regexPattern = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", "(.{1,1})") + "$";
                // A compiled regex is built again on every call, which is costly when this is
                // called in a loop.
                var re = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                if (re.IsMatch(target))
                {
                    return true;
                }
            }
            else if (0 == String.Compare(target, pattern, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Append a string and perform XML encoding as necessary before appending.
        /// </summary>
        /// <param name="builder">the builder to append to</param>
        /// <param name="toAppend">the string to escape and append</param>
        public static void AppendXmlEscaped(this StringBuilder builder, string toAppend)
        {
            // SecurityElement.Escape escapes the five XML special characters.
            builder.Append(SecurityElement.Escape(toAppend));
        }
    }
}
