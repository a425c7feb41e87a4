using System;
using System.Reflection;
using System.IO;
using System.Globalization;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Contains assembly extension methods.
    /// </summary>
    public static class EmbeddedResources
    {
        /// <summary>
        /// Retrieves embedded resource information from enum value with <see cref="EmbeddedResourceAttribute"/>.
        /// </summary>
        /// <param name="value">The enum value with <see cref="EmbeddedResourceAttribute"/>.</param>
        /// <returns>An embedded resource information.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="value"/> type is not an enum.</exception>
        /// <exception cref="FileNotFoundException">The resource file was not found.</exception>
        public static EmbeddedResourceInfo GetEmbeddedResource(this Enum value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // The enum's own type supplies both the field to inspect and the assembly whose
            // manifest is searched, so the resource must be embedded in the same assembly that
            // declares the enum.
            Type type = value.GetType();
            EmbeddedResourceAttribute attr = GetEmbeddedResourceAttribute(value, type);
            Assembly assembly = type.Module.Assembly;
            string resourceName = GetResourceName(attr, type);
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null)
            {
                throw new FileNotFoundException(
                    String.Format(CultureInfo.CurrentCulture, "Could not find resource '{0}' in '{1}'", resourceName, assembly.FullName),
                    resourceName);
            }
            // The returned info takes the open manifest stream; nothing here disposes it.
            return new EmbeddedResourceInfo(stream, attr.ResourceType);
        }

        private static EmbeddedResourceAttribute GetEmbeddedResourceAttribute(Enum value, Type type)
        {
            // Looks up the field named after the value. A combined flags value or a number with no
            // named member has no such field.
            FieldInfo fieldInfo = type.GetField(value.ToString());
            EmbeddedResourceAttribute[] attrs = (EmbeddedResourceAttribute[])fieldInfo.GetCustomAttributes(typeof(EmbeddedResourceAttribute), false);
            // Both a missing attribute and several attributes are rejected, so each member must
            // carry exactly one.
            if (attrs.Length != 1)
                throw new InvalidOperationException("enum value does not have an EmbeddedResourceAttribute");
            return attrs[0];
        }

        private static string GetResourceName(EmbeddedResourceAttribute attr, Type type)
        {
            // Backslashes become dots to match manifest naming. For example, "Icons\App.ico" with
            // namespace "A.B" becomes "A.B.Icons.App.ico".
            string resourceName = attr.ResourceName.Replace('\\', '.');
            return (attr.Namespace ?? type.Namespace) + "." + resourceName;
        }
    }
}
