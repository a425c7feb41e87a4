using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Obrotro.Console.Common.Attributes;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Provides a few extension methods to generate typed enum values
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Generates a typed IEnumerable of all the values of the enumerated type "T"
        /// </summary>
        public static IEnumerable<T> GetTypedValues<T>(bool filterUnknownValues = false)
        {
            // T must be an enum type, or Enum.GetValues throws ArgumentException.
            IEnumerable<T> enums = (T[])Enum.GetValues(typeof(T));

            if (filterUnknownValues)
            {
                // Lazy: the attribute lookup runs again on each enumeration of the result.
                enums = enums.Where(enumValue => typeof (T).GetMember(enumValue.ToString()).Any(memberInfo => System.Attribute.GetCustomAttribute(memberInfo, typeof(UnknownValueAttribute)) == null));
            }

            return enums;
        }

        public static bool IsUnknownValue(this Enum value)
        {
            // A value with no named member, such as a flag combination or an undefined number,
            // matches nothing and reports false.
            return value.GetType().GetMember(value.ToString()).Any(memberInfo => System.Attribute.GetCustomAttribute(memberInfo, typeof (UnknownValueAttribute)) != null);
        }
    }
}
