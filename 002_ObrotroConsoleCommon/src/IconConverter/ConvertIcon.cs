using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Obrotro.Console.Common.IconConverter.ImageProcessing;
using Obrotro.Console.Common.IconConverter.Internal;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides methods to convert images to ICO format.
    /// </summary>
    public static class ConvertIcon
    {
        /// <summary>
        /// Converts an image to ICO data holding one image of the same size.
        /// </summary>
        /// <param name="image">The image to convert; it is not disposed.</param>
        /// <param name="vgaColors">True for 4bpp in the 16 standard VGA colors, false for 32bpp with alpha.</param>
        /// <returns>The ICO data.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="image"/> is null.</exception>
        public static byte[] ToIco(Image image, bool vgaColors)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            short bpp = vgaColors ? (short)4 : (short)32;
            int width = image.Width, height = image.Height;
            var pixels = new int[width * height];
            using (Bitmap bitmap = new Bitmap(image))
            {
                BitmapData bits = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(bits.Scan0, pixels, 0, pixels.Length);
                bitmap.UnlockBits(bits);
            }
            byte[] header = BitmapInfoHeader.Create(image.Size, bpp);
            // The 4bpp header carries the VGA palette as blue, green, red, reserved.
            Color[] palette = vgaColors ? Enumerable.Range(0, 16).Select(i => Color.FromArgb(header[42 + i * 4], header[41 + i * 4], header[40 + i * 4])).ToArray() : null;
            int colorStride = (width * bpp + 31) / 32 * 4, maskStride = (width + 31) / 32 * 4;
            var data = new byte[(colorStride + maskStride) * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Rows are stored bottom-up; alpha below 32 counts as transparent, as in ImageManipulation.
                    Color color = Color.FromArgb(pixels[(height - 1 - y) * width + x]);
                    if (!vgaColors)
                        BitConverter.GetBytes(color.ToArgb()).CopyTo(data, y * colorStride + x * 4);
                    else if (color.A >= 32)
                        data[y * colorStride + x / 2] |= (byte)(EuclideanQuantizer.FindNearestColor(color, palette) << (x % 2 == 0 ? 4 : 0));
                    if (color.A < 32)
                        data[colorStride * height + y * maskStride + x / 8] |= (byte)(0x80 >> x % 8);
                }
            IconDir iconDir = new IconDir();
            iconDir.AddIcon(new IconInfo(image.Size, bpp, header, data));
            using (MemoryStream stream = new MemoryStream())
            {
                iconDir.ConvertToIco(stream);
                return stream.ToArray();
            }
        }
    }
}
