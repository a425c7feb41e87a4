/*
 * Describes an icon image format as a pixel size plus a bits-per-pixel depth, with value equality:
 * Equals, == and GetHashCode treat two instances with the same size and depth as the same format.
 */
using System.Drawing;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.IconConverter
{
    public class IconFormatInfo
    {
        public IconFormatInfo(Size imageSize, short bpp)
        {
            ImageSize = imageSize;
            Bpp = bpp;
        }

        public Size ImageSize { get; private set; }

        public short Bpp { get; private set; }

        public override bool Equals(object obj)
        {
            IconFormatInfo other = obj as IconFormatInfo;

            // Null, or an object of any other type, is never equal.
            if (other == null) return false;

            return other.ImageSize == ImageSize &&
                   other.Bpp == Bpp;
        }

        public override int GetHashCode()
        {
            return ImageSize.GetHashCode() ^ Bpp.GetHashCode();
        }

        public override string ToString()
        {
            return CommonResources.IconFormatString(ImageSize.Width, ImageSize.Height, Bpp);
        }

        public static bool operator ==(IconFormatInfo left, IconFormatInfo right)
        {
            if (object.ReferenceEquals(left, right)) return true;
            // Reached only when the references differ, so a null left means unequal, while a
            // non-null left passes a possibly null right to Equals, which returns false for it.
            if (object.ReferenceEquals(left, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(IconFormatInfo left, IconFormatInfo right)
        {
            return !(left == right);
        }
    }
}
