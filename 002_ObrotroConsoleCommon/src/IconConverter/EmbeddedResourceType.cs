using System;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Type of an embedded resource.
    /// </summary>
    public enum EmbeddedResourceType
    {
        /// <summary>
        /// Explicit values keep each type's number stable if members are reordered.
        /// </summary>
        Icon = 0,
        Image = 1,
        Other = 2
    }
}
