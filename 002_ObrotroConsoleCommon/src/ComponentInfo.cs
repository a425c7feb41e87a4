/*
 * Holds a component's version, name and error-ID prefix as an immutable value; each is set once by
 * the constructor and can only be read afterwards.
 */
namespace Obrotro.Console.Common
{
    using System;

    public sealed class ComponentInfo : IComponentInfo
    {
        public ComponentInfo(string version, string componentName, string errorIdPrefix)
        {
            // Null and empty strings are both rejected, so every instance carries three non-empty
            // values.
            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentNullException("version");
            }
            if (string.IsNullOrEmpty(componentName))
            {
                throw new ArgumentNullException("componentName");
            }
            if (string.IsNullOrEmpty(errorIdPrefix))
            {
                throw new ArgumentNullException("errorIdPrefix");
            }
            Version = version;
            ComponentName = componentName;
            ErrorIdPrefix = errorIdPrefix;
        }

        public string Version {get; private set;}

        public string ComponentName { get; private set; }

        public string ErrorIdPrefix { get; private set; }
    }
}
