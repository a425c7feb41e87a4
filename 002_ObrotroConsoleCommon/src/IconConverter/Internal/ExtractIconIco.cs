using System.Collections.Generic;
using System.IO;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// Provides a method for reading the icon of an ICO file.
    /// </summary>
    internal static class ExtractIconIco
    {
        /// <summary>
        /// Reads the ICO data whose first four header bytes the reader has just read.
        /// </summary>
        /// <param name="reader">The binary reader standing after the reserved and type fields.</param>
        /// <returns>A list holding the one icon as ICO data.</returns>
        public static IList<byte[]> FromIcoStream(BinaryReader reader)
        {
            reader.Skip(-4);
            IconDir iconDir = IconDir.FromStream(reader.BaseStream);
            using (MemoryStream stream = new MemoryStream())
            {
                iconDir.ConvertToIco(stream);
                return new List<byte[]> { stream.ToArray() };
            }
        }
    }
}
