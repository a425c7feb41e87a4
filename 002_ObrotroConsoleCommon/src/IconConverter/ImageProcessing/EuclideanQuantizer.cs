using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Console.Common.IconConverter.ImageProcessing
{
    /// <summary>
    /// Performs dithering after using Euclidean distance to find the nearest color.
    /// </summary>
    internal static class EuclideanQuantizer
    {
        /// <summary>
        /// Converts an image to a bitmap of a smaller pixel format, using dithering and Euclidean distance.
        /// </summary>
        /// <param name="source">The bitmap to convert.</param>
        /// <param name="bpp">The desired BPP, e.g. 1, 4, or 8.</param>
        /// <returns>The converted bitmap.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Bitmap Convert(Image source, short bpp)
        {
            if (!(source is Bitmap bmp))
                throw new ArgumentNullException("source");

            // Any other format is copied into a new 32bpp ARGB bitmap, so the 4-byte pixel reads
            // below hold. The caller's image is disposed either here or in the finally block, so
            // it must not be used after this call.
            if (source.PixelFormat != PixelFormat.Format32bppArgb)
            {
                bmp = new Bitmap(source);
                source.Dispose();
            }

            var result = new Bitmap(bmp.Width, bmp.Height); // Output image
            var dict = new Dictionary<int, byte>(); // The index of the nearest color
            // The palette has to be built before LockBits below, because FindOptimalPalette locks
            // the same bitmap and a bitmap cannot be locked twice.
            var palette = OctreeQuantizer.FindOptimalPalette(bmp, bpp);

            // Take a look at http://msdn.microsoft.com/en-us/library/5ey6h79d.aspx if this doesn't make sense
            // We are going to treat the bitmap as a bunch of integers, each of which has the right number of bits per pixel

            var inData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, bmp.PixelFormat);
            // Both bitmaps are 32bpp with the same width, so one offset addresses the same pixel
            // in each buffer.
            var outData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, result.PixelFormat);
            try
            {
                // For each destination pixel...
                for (var y = 0; y < bmp.Height; y++)
                    for (var x = 0; x < bmp.Width; x++)
                    {
                        var offset = y * inData.Stride + x * 4;

                        var color = Marshal.ReadInt32(inData.Scan0, offset);
                        var c = Color.FromArgb(color);

                        if (c.A == 0)
                            continue;

                        byte ndx;
                        // Keys are ARGB values read after earlier pixels' error was diffused in,
                        // so equal keys always map to the same nearest index.
                        if (!dict.TryGetValue(color, out ndx))
                        {
                            // The cast holds while the palette has at most 256 entries, that is a
                            // bpp of 8 or less.
                            ndx = (byte)FindNearestColor(c, palette);
                            dict.Add(color, ndx);
                        }

                        // This writes error into not-yet-visited pixels of inData, which is why
                        // inData is locked ReadWrite.
                        FloydSteinbergDitherer.Disperse(inData, x, y, palette[ndx]);
                        // Palette colors carry alpha 255, so every non-transparent source pixel
                        // comes out fully opaque.
                        Marshal.WriteInt32(outData.Scan0, offset, palette[ndx].ToArgb());
                    }
            }
            finally
            {
                bmp.UnlockBits(inData);
                result.UnlockBits(outData);
                bmp.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the closest color to the given color in the given palette using Euclidean distance.
        /// </summary>
        /// <param name="color">The color to analyze.</param>
        /// <param name="paletteEntries">An array of colors to search.</param>
        /// <returns>The index of the closest match.</returns>
        internal static int FindNearestColor(Color color, Color[] paletteEntries)
        {
            var nearest = Int32.MaxValue;
            var ndx = 0;

            for (var i = 0; i < paletteEntries.Length; i++)
            {
                var pe = paletteEntries[i];
                var diffR = color.R - pe.R;
                var diffG = color.G - pe.G;
                var diffB = color.B - pe.B;

                // Squared distance keeps the same ordering as true distance without a square root,
                // and its maximum, 3 × 255² = 195075, fits an int. For example, (10,20,30) against
                // (13,16,30) gives 9 + 16 + 0 = 25.
                var distance = diffR * diffR + diffG * diffG + diffB * diffB;

                if (distance == 0)
                    return i; // Match! Awesome!!
                // Strict less-than keeps the lowest index on ties. Alpha is not compared, and an
                // empty palette returns 0.
                if (distance < nearest)
                {
                    nearest = distance;
                    ndx = i;
                }
            }

            return ndx;
        }
    }
}
