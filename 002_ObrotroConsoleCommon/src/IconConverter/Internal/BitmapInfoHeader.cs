using System;
using System.Drawing;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// This class holds methods which can be used for 32x32 C<see cref="T:System.Drawing.BitmapInfoHeader"/> structs.
    /// </summary>
    internal static class BitmapInfoHeader
    {
        /// <summary>
        /// Gets the length of a 32x32 header.
        /// </summary>
        public const int BitmapInfoLength = 40;

        // Color palette
        private static readonly byte[] VgaColors =
        {
            0, 0, 0, 0,
            0, 0, 128, 0,
            0, 128, 0, 0,
            0, 128, 128, 0,
            128, 0, 0, 0,
            128, 0, 128, 0,
            128, 128, 0, 0,
            128, 128, 128, 0,
            192, 192, 192, 0,
            0, 0, 255, 0,
            0, 255, 0, 0,
            0, 255, 255, 0,
            255, 0, 0, 0,
            255, 0, 255, 0,
            255, 255, 0, 0,
            255, 255, 255, 0 
        };

        /// <summary>
        /// Creates a data buffer for a 32x32 <see cref="T:System.Drawing.BitmapInfoHeader"/> struct.
        /// </summary>
        /// <param name="size">The size of the color/mask image.</param>
        /// <param name="bpp">The color depth of the image.</param>
        /// <returns>A data buffer containing the header.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Object is disposed only once.")]
        public static byte[] Create(Size size, short bpp)
        {
            using (var ms = new MemoryStream(BitmapInfoLength))
            {
                using (BinaryWriter ret = new NonClosingBinaryWriter(ms))
                {
                    ret.Write(BitmapInfoLength); // header size
                    ret.Write(size.Width); // width
                    // Icon images store the color bitmap and the AND mask one above the other, so
                    // the height field counts both.
                    ret.Write(size.Height << 1); // height (* 2 since we need width x height for both images)
                    ret.Write((short)1); // planes (always one)
                    ret.Write(bpp); // bits per pixel
                    // The fields add up to 4 + 4 + 4 + 2 + 2 + 24 = 40 bytes, matching
                    // BitmapInfoLength.
                    ret.Write(new byte[24]); // compressed, image size, xdpi, ydpi, clr used, clr imp (all unused, which is all the rest of the header)
                    // For bpp 4 the fixed 16-entry table is written (64 bytes, equal to
                    // GetColorTableSize(4)). Other depths get a zero-filled table of the computed
                    // size, which is empty above 8 bpp.
                    ret.Write(bpp == 4 ? VgaColors : new byte[GetColorTableSize(bpp)]); // we need to have a full color table
                }
                // ToArray runs after the writer's using block has ended, so everything written is
                // in the stream.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads a C<see cref="T:System.Drawing.BitmapInfoHeader"/> struct from the given binary reader, and returns a memory buffer containing the struct data.
        /// </summary>
        /// <param name="reader">The source of the struct data.</param>
        /// <param name="bpp">The desired bits per pixel (used to compute the length of struct data).</param>
        /// <returns>A data buffer containing the header</returns>
        public static byte[] ReadFromStream(BinaryReader reader, short bpp)
        {
            var bitmapInfoHeaderSize = reader.ReadInt32();
            // This check runs before the PNG test; a PNG signature read as an int is far above 24,
            // so it passes.
            if (bitmapInfoHeaderSize < 24) // headers shorter than 24 bytes are rejected
                throw new ArgumentException(Obrotro.Console.Common.Properties.CommonResources.InvalidHeaderLength, "reader");

            var width = reader.ReadInt32();

            // check for PNG header (height is actually part of the preceding PNG signature)
            reader.BaseStream.Seek(-8, SeekOrigin.Current); // move back to re-read header size + width
            // The reader was moved back 8 bytes, so on either path the stream sits at the start of
            // the header or of the PNG data.
            if (bitmapInfoHeaderSize == 1196314761 && width == 169478669) // "\x89PNG"
                return new byte[0]; // We'll let the PNG specification advise us of the additional PNG header.

            // the header cannot extend beyond the end of the stream
            if (bitmapInfoHeaderSize > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new ArgumentException(Obrotro.Console.Common.Properties.CommonResources.InvalidHeaderLength, "reader");

            // modify the size to include the required color table data
            bitmapInfoHeaderSize += GetColorTableSize(bpp);

            // We must read the first four bytes of the header (bitmap info header length)
            return reader.ReadBytes(bitmapInfoHeaderSize);
        }

        /// <summary>
        /// Returns the color table size in bytes, given the colors per pixel.
        /// </summary>
        /// <param name="bpp">The number of colors per pixel.</param>
        /// <returns>The number of bytes used for the color table.</returns>
        public static int GetColorTableSize(short bpp)
        {
            if (bpp > 8) // hi-color image
                return 0;

            // 1 bpp gives 8 bytes, 4 bpp gives 64 and 8 bpp gives 1024: 2^bpp entries of 4 bytes
            // each.
            return (1 << bpp) << 2; // 1 << x = 2^x, << 2 = * 4
        }
    }
}
