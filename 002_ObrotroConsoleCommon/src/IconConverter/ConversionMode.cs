using System;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Mode used when converting icons.
    /// </summary>
    public enum ConversionMode
    {
        /// <summary>
        /// Numbers are set explicitly; keep them unchanged when adding or reordering modes.
        /// </summary>
        Exact = 0,
        SameResolutionLowerColorDepth = 1,
        Closest = 2,
        Resize = 3,
        ExplorerMode = 4
    }
}
