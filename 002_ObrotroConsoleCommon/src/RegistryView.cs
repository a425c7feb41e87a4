using System;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Registry view to use when accessing the registry.
    /// </summary>
    public enum RegistryView
    {
        /// <summary>
        /// Explicit values fix each member's number, so reordering members keeps stored settings
        /// stable.
        /// </summary>
        Default = 0,
        Registry64 = 1,
        Registry32 = 2
    }
}
