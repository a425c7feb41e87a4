using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Obrotro.Console.Common.IconConverter.ImageProcessing
{
    /// <summary>
    /// Performs dithering using the Floyd-Steinberg algorithm.
    /// </summary>
    internal static class FloydSteinbergDitherer
    {
        /// <summary>
        /// Performs dithering on the pixels near the given pixel at the given coordinates.
        /// </summary>
        /// <param name="bmd">The pixels to dither.</param>
        /// <param name="x">The x-coordinate of the pixel.</param>
        /// <param name="y">The y-coordinate of the pixel.</param>
        /// <param name="newColor">The new color of the pixel.</param>
        public static void Disperse(BitmapData bmd, int x, int y, Color newColor)
        {
            var offset = y * bmd.Stride + x * 4;
            var color = Marshal.ReadInt32(bmd.Scan0, offset);

            var c = Color.FromArgb(color);

            if (c.A == 0)
                return;

            // Error is the original minus the chosen color, so a pixel rounded darker pushes its
            // neighbors lighter.
            var diffR = c.R - newColor.R;
            var diffG = c.G - newColor.G;
            var diffB = c.B - newColor.B;

            // Straight right:
            if (x + 1 < bmd.Width)
            {
                // Weights of 7, 3, 5 and 1 sixteenths go only to pixels right of or below this
                // one, which the row-major scan in Convert has not visited yet. With diffR = 32
                // the right pixel gets +14, bottom left +6, below +10 and bottom right +2.
                AffectNeighbor(bmd, diffR, diffG, diffB, offset + 4, 7);
            }

            // Below:
            if (y + 1 < bmd.Height)
            {
                // Bottom left
                if (x - 1 >= 0)
                {
                    AffectNeighbor(bmd, diffR, diffG, diffB, offset + bmd.Stride - 4, 3);
                }

                // Bottom straight
                AffectNeighbor(bmd, diffR, diffG, diffB, offset + bmd.Stride, 5);

                // Bottom right
                if (x + 1 < bmd.Width)
                {
                    AffectNeighbor(bmd, diffR, diffG, diffB, offset + bmd.Stride + 4, 1);
                }
            }
        }

        /// <summary>
        /// Performs the dithering algorithm and distributes error between neighbors.
        /// </summary>
        /// <param name="bmd">The pixels to dither.</param>
        /// <param name="errorR">The red error value.</param>
        /// <param name="errorG">The green error value.</param>
        /// <param name="errorB">The blue error value.</param>
        /// <param name="ofs">The offset of the pixel to update in the LockBits image.</param>
        /// <param name="distribution">The distribution value.</param>
        private static void AffectNeighbor(BitmapData bmd, int errorR, int errorG, int errorB, int ofs, int distribution)
        {
            var nCol = Marshal.ReadInt32(bmd.Scan0, ofs);
            var neighbor = Color.FromArgb(nCol);

            if (neighbor.A == 0)
                return;

            // The shift is arithmetic and rounds toward negative infinity: an error of 5 at weight
            // 7 gives 35 >> 4 = 2, but -5 gives -35 >> 4 = -3.
            var newR = BoundedSum(neighbor.R, errorR * distribution >> 4);
            var newG = BoundedSum(neighbor.G, errorG * distribution >> 4);
            var newB = BoundedSum(neighbor.B, errorB * distribution >> 4);

            // Color.FromArgb(r, g, b) sets alpha to 255, so an updated neighbor becomes fully
            // opaque. Transparent neighbors were already skipped above.
            Marshal.WriteInt32(bmd.Scan0, ofs, Color.FromArgb(newR, newG, newB).ToArgb());
        }

        /// <summary>
        /// Adds two values and bounds them between 0 and 255 inclusive.
        /// </summary>
        /// <param name="a">The first value</param>
        /// <param name="b">The second value.</param>
        /// <returns>The sum of the two parameters[0 - 255].</returns>
        private static byte BoundedSum(int a, int b)
        {
            return (byte)Math.Min(Math.Max(0, a + b), 255);
        }
    }
}
