using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Obrotro.Console.Common.IconConverter.Internal;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides methods to process ICO format data.
    /// </summary>
    public static class FormatIco
    {
        /// <summary>
        /// Optimizes ICO data and returns the optimized ICO data
        /// by removing unnecessary icons and adding required icons to optimize ICO format for NT5.
        /// </summary>
        /// <param name="ico">An ICO data.</param>
        /// <returns>The optimized ICO format data.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="ico"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid <paramref name="ico"/>.</exception>
        public static byte[] OptimizeIco(byte[] ico)
        {
            if (ico == null)
                throw new ArgumentNullException("ico");
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (MemoryStream inputStream = new MemoryStream(ico))
                {
                    OptimizeIco(inputStream, outputStream);
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Optimizes ICO data stream and write the optimized ICO data to an output stream
        /// by removing unnecessary icons and adding required icons to optimize ICO format for NT5.
        /// </summary>
        /// <param name="inputStream">The ICO input data stream.</param>
        /// <param name="outputStream">The optimized ICO output data stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="inputStream"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="outputStream"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid ICO data of <paramref name="inputStream"/>.</exception>
        public static void OptimizeIco(Stream inputStream, Stream outputStream)
        {
            if (inputStream == null)
                throw new ArgumentNullException("inputStream");
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");
            // The result always starts with a 32x32 4bpp image, followed by up to three more in
            // this fixed order.
            IconDir iconDir = IconDir.FromStream(inputStream);
            // Step 1.  Convert to optimized ICO format with up to 4 icon images.
            IconDir newIconDir = new IconDir();
            // Step 1.1.  Add 32x32x4bpp
            newIconDir.AddIcon(FindOrCreate(iconDir, IconSize.S32, 4));
            // Step 1.2.  Add 32x32x8bpp
            IconInfo iconInfo = FindHighestBpp(iconDir, IconSize.S32, 8);
            // Added only when the 32x32 image with the highest depth has at least 8bpp.
            if (iconInfo != null)
                newIconDir.AddIcon(iconInfo);
            // Step 1.3.  Add 16x16x4bpp
            iconInfo = FindHighestBpp(iconDir, IconSize.S16, 4);
            if (iconInfo != null)
                newIconDir.AddIcon(iconInfo);
            // Step 1.4.  Add 48x48x4bpp
            iconInfo = FindHighestBpp(iconDir, IconSize.S48, 4);
            if (iconInfo != null)
                newIconDir.AddIcon(iconInfo);
            // Step 2.  Write out as ICO format.
            newIconDir.ConvertToIco(outputStream);
        }

        /// <summary>
        /// Returns the stored image only on an exact size and depth match. Otherwise it converts
        /// the closest one and reads it back through IconDir, so the returned entry has the same
        /// form as one parsed from a file. The Closest search is relied on to return an entry.
        /// </summary>
        private static IconInfo FindOrCreate(IconDir iconDir, Size size, short bpp)
        {
            IconInfo iconInfo = iconDir.FindIconInfo(size, bpp, ConversionMode.Closest);
            if (iconInfo.CompareToResolution(size) == 0 && iconInfo.CompareToBpp(bpp) == 0)
                return iconInfo;
            // create new.
            byte[] icon;
            using (Image image = iconInfo.ConvertToImage(size, bpp, false))
                icon = ConvertIcon.ToIco(image, bpp == 4);
            using (MemoryStream stream = new MemoryStream(icon))
            {
                IconDir dirs = IconDir.FromStream(stream);
                return dirs.IconList[0];
            }
        }

        /// <summary>
        /// Picks the deepest image of exactly this size at or below 32bpp, and drops it when that
        /// depth is under minBpp.
        /// </summary>
        private static IconInfo FindHighestBpp(IconDir iconDir, Size size, short minBpp)
        {
            // find the order of highest in lower bit per pixel.
            IconInfo iconInfo = iconDir.FindIconInfo(size, 32, ConversionMode.SameResolutionLowerColorDepth);
            // not found
            if (iconInfo == null)
                return null;
            // less than minimum bit per pixel.
            if (iconInfo.CompareToBpp(32) < minBpp - 32)
                return null;
            return iconInfo;
        }

        /// <summary>
        /// Gets format information of ICO data.
        /// </summary>
        /// <param name="ico">The ICO data to retrieve format information.</param>
        /// <returns>The list of each format information.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="ico"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid <paramref name="ico"/>.</exception>
        public static IList<IconFormatInfo> GetIconFormatInfo(byte[] ico)
        {
            if (ico == null)
                throw new ArgumentNullException("ico");
            using (MemoryStream stream = new MemoryStream(ico))
            {
                return GetIconFormatInfo(stream);
            }
        }

        /// <summary>
        ///  Gets format information of ICO data from ICO data stream.
        /// </summary>
        /// <param name="inputStream">The ICO input data stream.</param>
        /// <returns>The list of each format information.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="inputStream"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid data of <paramref name="inputStream"/>.</exception>
        public static IList<IconFormatInfo> GetIconFormatInfo(Stream inputStream)
        {
            if (inputStream == null)
                throw new ArgumentNullException("inputStream");
            IconDir iconDir = IconDir.FromStream(inputStream);
            // There is one entry per stored image, in stored order, and duplicates are kept.
            return iconDir.IconList.Select(iconInfo => new IconFormatInfo(iconInfo.ImageSize, iconInfo.Bpp)).ToList();
        }

        /// <summary>
        /// Splits ICO data into a list of ICO data separated by each icon format.
        /// </summary>
        /// <param name="ico">The ICO data to split.</param>
        /// <returns>A list of ICO data separated by each icon format.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="ico"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid <paramref name="ico"/>.</exception>
        public static IList<byte[]> SplitIcoByFormat(byte[] ico)
        {
            if (ico == null)
                throw new ArgumentNullException("ico");
            using (MemoryStream stream = new MemoryStream(ico))
            {
                return SplitIcoByFormat(stream);
            }
        }

        /// <summary>
        /// Splits ICO data stream into a list of ICO data stream separated by each icon format.
        /// </summary>
        /// <param name="inputStream">The ICO data stream to split.</param>
        /// <returns>A list of ICO data stream separated by each icon format.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="inputStream"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid <paramref name="inputStream"/>.</exception>
        public static IList<byte[]> SplitIcoByFormat(Stream inputStream)
        {
            if (inputStream == null)
                throw new ArgumentNullException("inputStream");
            IList<byte[]> icons = new List<byte[]>();
            IconDir allIcons = IconDir.FromStream(inputStream);
            // Each output element is a complete ICO file holding exactly one image.
            foreach (IconInfo singleIconInfo in allIcons.IconList)
            {
                IconDir singleIcon = new IconDir();
                singleIcon.AddIcon(singleIconInfo);
                using (MemoryStream stream = new MemoryStream())
                {
                    singleIcon.ConvertToIco(stream);
                    icons.Add(stream.ToArray());
                }
            }
            return icons;
        }

        /// <summary>
        /// Searches the format of the given ICO data.
        /// </summary>
        /// <param name="data">The binary data of ICO data.</param>
        /// <param name="format">The format to search.</param>
        /// <param name="conversionMode">The search mode.</param>
        /// <returns>
        /// The format of <paramref name="data"/> same as 
        /// or near of <paramref name="format"/> depends on <paramref name="conversionMode"/>.
        /// If it was not found, null is returned.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="format"/> size is invalid.</exception>
        /// <exception cref="ArgumentException"><paramref name="format"/> bit per pixels is invalid.</exception>
        public static IconFormatInfo FindFormat(byte[] data, IconFormatInfo format, ConversionMode conversionMode)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            return FindFormat(data, format.ImageSize, format.Bpp, conversionMode);
        }

        /// <summary>
        /// Searches the format of the given ICO data.
        /// </summary>
        /// <param name="data">The binary data of ICO data.</param>
        /// <param name="size">The image size of the search.</param>
        /// <param name="bpp">The bit per pixels of the image.</param>
        /// <param name="conversionMode">The search mode.</param>
        /// <returns>
        /// If it was not found, null is returned.
        /// The format of <paramref name="data"/> same as 
        /// or near of <paramref name="size"/> and <paramref name="bpp"/> depends on <paramref name="conversionMode"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="size"/> is invalid.</exception>
        /// <exception cref="ArgumentException"><paramref name="bpp"/> is invalid.</exception>
        public static IconFormatInfo FindFormat(byte[] data, Size size, short bpp, ConversionMode conversionMode)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            using (MemoryStream stream = new MemoryStream(data))
            {
                return FindFormat(stream, size, bpp, conversionMode);
            }
        }

        /// <summary>
        /// Searches the format of the given ICO data.
        /// </summary>
        /// <param name="data">The stream of ICO data.</param>
        /// <param name="format">The format to search.</param>
        /// <param name="conversionMode">The search mode.</param>
        /// <returns>
        /// The format of <paramref name="data"/> same as 
        /// or near of <paramref name="format"/> depends on <paramref name="conversionMode"/>.
        /// If it was not found, null is returned.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="format"/> size is invalid.</exception>
        /// <exception cref="ArgumentException"><paramref name="format"/> bit per pixels is invalid.</exception>
        public static IconFormatInfo FindFormat(Stream data, IconFormatInfo format, ConversionMode conversionMode)
        {
            if (format == null)
                throw new ArgumentNullException("format");
            return FindFormat(data, format.ImageSize, format.Bpp, conversionMode);
        }

        /// <summary>
        /// Searches the format of the given ICO data.
        /// </summary>
        /// <param name="data">The stream of ICO data.</param>
        /// <param name="size">The image size of the search.</param>
        /// <param name="bpp">The bit per pixels of the image.</param>
        /// <param name="conversionMode">The search mode.</param>
        /// <returns>
        /// If it was not found, null is returned.
        /// The format of <paramref name="data"/> same as 
        /// or near of <paramref name="size"/> and <paramref name="bpp"/> depends on <paramref name="conversionMode"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="size"/> is invalid.</exception>
        /// <exception cref="ArgumentException"><paramref name="bpp"/> is invalid.</exception>
        public static IconFormatInfo FindFormat(Stream data, Size size, short bpp, ConversionMode conversionMode)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            // Each side must be within 1..256.
            if (size.Width < 1 || size.Height < 1 || size.Width > IconSize.S256.Width || size.Height > IconSize.S256.Height)
                throw new ArgumentException(CommonResources.InvalidSize, "size");
            // 0 is not accepted.
            switch (bpp)
            {
                case 1:
                case 4:
                case 8:
                case 16:
                case 24:
                case 32:
                    break;
                default:
                    throw new ArgumentException(CommonResources.InvalidColorDepth, "bpp");
            }
            IconDir iconDir = IconDir.FromStream(data);
            // Invalid data may already throw inside FromStream; this covers a null result.
            if (iconDir == null)
                throw new ArgumentException(CommonResources.NotIcoFormat, "data");
            IconInfo iconInfo = iconDir.FindIconInfo(size, bpp, conversionMode);
            // Reports the format actually found, which depending on the mode may differ from the
            // one requested.
            return iconInfo == null ? null : new IconFormatInfo(iconInfo.ImageSize, iconInfo.Bpp);
        }
    }
}
