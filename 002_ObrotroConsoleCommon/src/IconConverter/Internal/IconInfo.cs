using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// One image of an ICO file: a bitmap (header with color table, then color bits and AND mask) or a PNG.
    /// </summary>
    internal class IconInfo
    {
        /// <param name="imageSize">The image size.</param>
        /// <param name="bpp">The bits per pixel.</param>
        /// <param name="header">The bitmap info header with its color table; empty for a PNG image.</param>
        /// <param name="data">The color bits and AND mask, or the whole PNG image.</param>
        public IconInfo(Size imageSize, short bpp, byte[] header, byte[] data)
        {
            ImageSize = imageSize;
            Bpp = bpp;
            Header = header;
            Data = data;
        }

        public Size ImageSize { get; private set; }

        public short Bpp { get; private set; }

        public byte[] Header { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Returns 0 for the same size; otherwise the width difference, or the height difference if the widths are equal.
        /// </summary>
        public int CompareToResolution(Size size)
        {
            int diff = ImageSize.Width - size.Width;
            return diff != 0 ? diff : ImageSize.Height - size.Height;
        }

        /// <summary>
        /// Returns this image's bits per pixel minus <paramref name="bpp"/>.
        /// </summary>
        public int CompareToBpp(short bpp)
        {
            return Bpp - bpp;
        }

        /// <summary>
        /// Decodes the image, then resizes it to <paramref name="size"/> and changes it to <paramref name="bpp"/>.
        /// </summary>
        public Image ConvertToImage(Size size, short bpp, bool allowStretch)
        {
            Bitmap bitmap;
            if (Header.Length == 0)
            {
                using (var stream = new System.IO.MemoryStream(Data))
                using (Image png = Image.FromStream(stream))
                    bitmap = new Bitmap(png);
            }
            else
            {
                int width = ImageSize.Width, height = ImageSize.Height, headerSize = BitConverter.ToInt32(Header, 0);
                int colorStride = (width * Bpp + 31) / 32 * 4, maskStride = (width + 31) / 32 * 4;
                var pixels = new int[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        // Rows are stored bottom-up.
                        int row = height - 1 - y, ptr = row * colorStride;
                        int argb;
                        if (Bpp == 32)
                            argb = BitConverter.ToInt32(Data, ptr + x * 4);
                        else if (Bpp == 24)
                            argb = Data[ptr + x * 3] | Data[ptr + x * 3 + 1] << 8 | Data[ptr + x * 3 + 2] << 16 | unchecked((int)0xFF000000);
                        else if (Bpp == 16)
                        {
                            int v = BitConverter.ToUInt16(Data, ptr + x * 2);
                            argb = Color.FromArgb((v >> 10 & 31) * 255 / 31, (v >> 5 & 31) * 255 / 31, (v & 31) * 255 / 31).ToArgb();
                        }
                        else
                        {
                            int index = Data[ptr + x * Bpp / 8] >> (8 - Bpp - x * Bpp % 8) & ((1 << Bpp) - 1);
                            argb = BitConverter.ToInt32(Header, headerSize + index * 4) | unchecked((int)0xFF000000);
                        }
                        // Below 32bpp a set AND mask bit marks a transparent pixel.
                        if (Bpp < 32 && (Data[colorStride * height + row * maskStride + x / 8] & 0x80 >> x % 8) != 0)
                            argb = 0;
                        pixels[y * width + x] = argb;
                    }
                bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                BitmapData bits = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
                bitmap.UnlockBits(bits);
            }
            return ImageManipulation.ChangeColorDepth(ImageManipulation.ResizeImage(bitmap, size, allowStretch), bpp);
        }
    }
}
