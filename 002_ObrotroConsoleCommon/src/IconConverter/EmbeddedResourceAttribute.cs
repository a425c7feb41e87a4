using System;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Names the embedded resource of an enum member, for <see cref="EmbeddedResources.GetEmbeddedResource"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EmbeddedResourceAttribute : Attribute
    {
        /// <param name="resourceName">The resource path below the namespace, e.g. "Icons\App.ico".</param>
        /// <param name="resourceType">The type of the resource.</param>
        public EmbeddedResourceAttribute(string resourceName, EmbeddedResourceType resourceType)
        {
            ResourceName = resourceName;
            ResourceType = resourceType;
        }

        public string ResourceName { get; private set; }

        /// <summary>
        /// The namespace the resource is embedded under; null means the enum's own namespace.
        /// </summary>
        public string Namespace { get; set; }

        public EmbeddedResourceType ResourceType { get; private set; }
    }
}
