/*
 * Fits icon source images onto a fixed-size 32bpp ARGB canvas and reduces their color depth.
 * ResizeImage asks ScaleAspect for the drawn size, places that rectangle horizontally centred and
 * bottom-aligned on the new bitmap, then draws it by one of three paths. ChangeColorDepth sends
 * 1bpp to a gray threshold with Floyd-Steinberg dispersion, sends other depths of 8 or less
 * through RemoveAlpha and then EuclideanQuantizer, and passes higher depths through unchanged.
 * Whenever ResizeImage, RemoveAlpha or ConvertTo1Bpp builds a new bitmap, they dispose the image
 * they were given, so callers must use only the returned image afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Obrotro.Console.Common.IconConverter.ImageProcessing;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides image manupulation methods for PNG image.
    /// </summary>
    public static class ImageManipulation
    {
        /// <summary>
        /// Resize an image to dstSize.
        /// </summary>
        /// <param name="sourceImage">Source Mage</param>
        /// <param name="dstSize">New image size.</param>
        /// <param name="allowStretch">Allow image aspect to stretch.</param>
        /// <returns>Resized image.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="sourceImage"/> is null.</exception>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Image ResizeImage(Image sourceImage, Size dstSize, bool allowStretch)
        {
            if (sourceImage == null)
                throw new ArgumentNullException("sourceImage");
            // An equal size returns the very same instance, neither copied nor disposed and with
            // its pixel format untouched.
            if (sourceImage.Size == dstSize)
                return sourceImage;
            Size size = ScaleAspect(sourceImage.Size, dstSize, allowStretch);
            // X is centred and Y is pushed to the bottom. For example, a 16x16 source on a 48x48
            // canvas without stretch keeps 16x16 and lands at (16,32).
            Rectangle imageRect = new Rectangle(new Point((dstSize.Width - size.Width) / 2, dstSize.Height - size.Height), size);
            Bitmap resizedImage = new Bitmap(dstSize.Width, dstSize.Height, PixelFormat.Format32bppArgb);
            using (Graphics grResized = Graphics.FromImage(resizedImage))
            {
                // The thumbnail path is taken only when shrinking in both dimensions to 32x32 or
                // smaller. Other changes of size use bicubic drawing, and a size that is unchanged
                // is drawn as it is.
                if (dstSize.Width < sourceImage.Width && dstSize.Height < sourceImage.Height && dstSize.Width <= 32 && dstSize.Height <= 32)
                    ResizeToThumbnail(grResized, sourceImage, imageRect);
                else if (size != sourceImage.Size)
                    Resize(grResized, sourceImage, imageRect);
                else
                    grResized.DrawImage(sourceImage, imageRect);
            }
            // The source is disposed once it has been drawn, so the caller's reference is no
            // longer usable.
            sourceImage.Dispose();
            return resizedImage;
        }

        private static void ResizeToThumbnail(Graphics g, Image srcImage, Rectangle imageRectangle)
        {
            using (Image thumbnail = srcImage.GetThumbnailImage(imageRectangle.Width, imageRectangle.Height, GetThumbnailImageAbort, IntPtr.Zero))
            {
                g.DrawImage(thumbnail, imageRectangle);
            }
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback. This one always returns false, so the
        /// thumbnail is never cancelled.
        /// </summary>
        internal static bool GetThumbnailImageAbort()
        {
            return false;
        }

        private static void Resize(Graphics g, Image srcImage, Rectangle imageRectangle)
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawImage(srcImage, imageRectangle);
        }

        private static Size ScaleAspect(Size initialSize, Size maxSize, bool allowStretch)
        {
            // Without stretch, an image that already fits inside maxSize keeps its own size and is
            // only positioned, never enlarged.
            if (!allowStretch)
            {
                // If not allowing image stretch and image size is smaller or equal to maxdimension, no resizing is needed
                if (maxSize.Height >= initialSize.Height && maxSize.Width >= initialSize.Width)
                    return initialSize;
            }

            // If image is square, then just return maxdimensions
            if (initialSize.Height == initialSize.Width && maxSize.Height == maxSize.Width)
                return maxSize;

            // Calculate maximum scale   
            double scalefactorWidth = (double)maxSize.Width / (double)initialSize.Width;
            double scalefactorHeight = (double)maxSize.Height / (double)initialSize.Height;
            // Taking the smaller factor keeps the aspect ratio. For example, 100x50 into 32x32
            // gives factors 0.32 and 0.64, so 0.32 applies and the result is 32x16.
            double scalefactor = Math.Min(scalefactorWidth, scalefactorHeight);

            // Scale the image
            int width = (int)(initialSize.Width * scalefactor);
            // The cast truncates. The clamps that follow keep the result within maxSize and at
            // least 1, so 1000x1 into 32x32 becomes 32x0 and then 32x1.
            int height = (int)(initialSize.Height * scalefactor);

            // Make sure the constraint is met
            width = Math.Min(width, maxSize.Width);
            height = Math.Min(height, maxSize.Height);

            // Image should not sum up to less than 1
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            return new Size(width, height);
        }

        /// <summary>
        /// Changes color depth.
        /// </summary>
        /// <param name="sourceImage">The image to change.</param>
        /// <param name="dstBpp">The destination bit per pixels.</param>
        /// <returns>Converted image.</returns>
        public static Image ChangeColorDepth(Image sourceImage, short dstBpp)
        {
            // 1bpp conversion
            if (dstBpp == 1)
                return ConvertTo1Bpp(sourceImage);
            // Change bits per pixel
            if (dstBpp > 8)
                dstBpp = 32;
            // After the clamp above, this branch covers every requested depth of 8 or less other
            // than 1. Deeper requests fall through and return the source unchanged.
            if (dstBpp <= 8)
            {
                // Alpha is flattened to fully on or fully off before palette quantization.
                sourceImage = ImageManipulation.RemoveAlpha(sourceImage);
                return EuclideanQuantizer.Convert(sourceImage, dstBpp);
            }
            return sourceImage;
        }

        /// <summary>
        /// Removes alpha channnel.
        /// </summary>
        /// <param name="image">The image image to remove alpha.</param>
        /// <returns>Converted image.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        public static Image RemoveAlpha(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            // Images whose pixel format carries no alpha flag are returned as they are.
            if ((image.PixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) == 0)
                return image;
            Bitmap bitmap = image as Bitmap;
            // The pixel loop reads 4 bytes per pixel, so anything other than a Format32bppArgb
            // Bitmap is first copied into one.
            if (bitmap == null || bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // Format32bppArgb is used for 8bit colors because color out of palette can be specified.
                bitmap = new Bitmap(image);
                image.Dispose();
            }
            BitmapData imageData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadWrite, bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        // The byte offset uses Stride rather than Width*4 because locked rows may
                        // be padded.
                        int ptr = y * imageData.Stride + x * 4;
                        int col = Marshal.ReadInt32(imageData.Scan0, ptr);
                        Color color = Color.FromArgb(col);
                        // Alpha below 32 becomes fully transparent. Any other pixel keeps its RGB
                        // and becomes fully opaque, so the output holds only alpha values 0 and
                        // 255.
                        Marshal.WriteInt32(imageData.Scan0, ptr, color.A < 32 ? Color.Transparent.ToArgb() : Color.FromArgb(255, color).ToArgb());
                    }
                }
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even if the loop throws.
                bitmap.UnlockBits(imageData);
            }
            return bitmap;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned to caller.")]
        private static Image ConvertTo1Bpp(Image srcImage)
        {
            Bitmap bitmap = srcImage as Bitmap;
            // This is the same 32bpp ARGB requirement as in RemoveAlpha, and again the replaced
            // source is disposed.
            if (bitmap == null || bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // Format32bppArgb is used for 8bit colors because color out of palette can be specified.
                bitmap = new Bitmap(srcImage);
                srcImage.Dispose();
            }
            BitmapData imageData = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadWrite, bitmap.PixelFormat);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        int ptr = y * imageData.Stride + x * 4;
                        int col = Marshal.ReadInt32(imageData.Scan0, ptr);
                        Color color = Color.FromArgb(col);
                        // Nearly transparent pixels are made transparent and are skipped by the
                        // dithering.
                        if (color.A < 32)
                        {
                            Marshal.WriteInt32(imageData.Scan0, ptr, Color.Transparent.ToArgb());
                            continue;
                        }
                        // The weighted luminance decides black or white. Pure red (255,0,0) gives
                        // 76, which is 127 or less, so it becomes black.
                        var gray = (int)(.3 * color.R + .59 * color.G + .11 * color.B);
                        Color resultColor = gray > 127 ? Color.White : Color.Black;
                        // Disperse runs before the pixel is overwritten, so the pixel's original
                        // color is still in the buffer when it is given the chosen color.
                        FloydSteinbergDitherer.Disperse(imageData, x, y, resultColor);
                        Marshal.WriteInt32(imageData.Scan0, ptr, resultColor.ToArgb());
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(imageData);
            }
            return bitmap;
        }
    }
}
