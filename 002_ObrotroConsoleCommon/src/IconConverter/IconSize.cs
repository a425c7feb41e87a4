using System.Drawing;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides frequently used size of icon image.
    /// </summary>
    public static class IconSize
    {
        /// <summary>
        /// Size of square of 16 length of a side.
        /// </summary>
        public static readonly Size S16 = new Size(16, 16);
        /// <summary>
        /// Size of square of 32 length of a side.
        /// </summary>
        public static readonly Size S32 = new Size(32, 32);
        /// <summary>
        /// Size of square of 48 length of a side.
        /// </summary>
        public static readonly Size S48 = new Size(48, 48);
        /// <summary>
        /// Size of square of 256 length of a side.
        /// </summary>
        public static readonly Size S256 = new Size(256, 256);
    }
}
