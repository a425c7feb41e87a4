using System.IO;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// An embedded resource: its open manifest stream and the type it was declared with.
    /// </summary>
    public class EmbeddedResourceInfo
    {
        public EmbeddedResourceInfo(Stream stream, EmbeddedResourceType resourceType)
        {
            Stream = stream;
            ResourceType = resourceType;
        }

        public Stream Stream { get; private set; }

        public EmbeddedResourceType ResourceType { get; private set; }
    }
}
