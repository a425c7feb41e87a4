using System.Collections.Generic;
using Obrotro.Console.Common.IconConverter;

namespace Obrotro.Console.Common
{
    public static class EmbeddedResourcesCache
    {
        /// <summary>
        /// Keys are boxed enums compared by type and value, so equal numbers from different enum
        /// types get separate entries.
        /// </summary>
        private static readonly IDictionary<System.Enum, EmbeddedResourceInfo> CachedDefaultIcons = 
            new Dictionary<System.Enum, EmbeddedResourceInfo>();

        public static EmbeddedResourceInfo GetEmbeddedResource(System.Enum iconId)
        {
            // Every read is under the lock too, as a Dictionary may not be read while it is written.
            lock (CachedDefaultIcons)
            {
                if(!CachedDefaultIcons.ContainsKey(iconId))
                {
                    CachedDefaultIcons.Add(iconId, EmbeddedResources.GetEmbeddedResource(iconId));
                }

                return CachedDefaultIcons[iconId];
            }
        }
    }
}
