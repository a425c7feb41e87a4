using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// The images of an ICO file, read from and written to the ICO format.
    /// </summary>
    internal class IconDir
    {
        public IconDir()
        {
            IconList = new List<IconInfo>();
        }

        public IList<IconInfo> IconList { get; private set; }

        /// <summary>
        /// Reads ICO data from the current position of <paramref name="stream"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The data is not in ICO format.</exception>
        public static IconDir FromStream(Stream stream)
        {
            using (BinaryReader reader = new NonClosingBinaryReader(stream))
            {
                long start = reader.Position();
                if (reader.ReadUInt16() != 0 || reader.ReadUInt16() != 1)
                    throw new ArgumentException(CommonResources.NotIcoFormat, "stream");
                int count = reader.ReadUInt16();
                IconDir iconDir = new IconDir();
                for (int i = 0; i < count; i++)
                {
                    // ICONDIRENTRY: width, height, color count, reserved, planes, bit count, size, offset.
                    reader.MoveTo(start + 6 + 16 * i);
                    int width = reader.ReadByte(), height = reader.ReadByte();
                    reader.Skip(4);
                    short bpp = reader.ReadInt16();
                    int length = reader.ReadInt32();
                    long offset = start + reader.ReadUInt32();
                    // A bitmap's own header gives its depth, which the entry may leave 0.
                    reader.MoveTo(offset + 14);
                    short headerBpp = reader.ReadInt16();
                    reader.MoveTo(offset);
                    byte[] header = BitmapInfoHeader.ReadFromStream(reader, headerBpp);
                    if (header.Length > 0)
                        bpp = headerBpp;
                    else if (bpp == 0)
                        bpp = 32;
                    // A side of 256 is stored as 0.
                    Size size = new Size(width == 0 ? 256 : width, height == 0 ? 256 : height);
                    iconDir.AddIcon(new IconInfo(size, bpp, header, reader.ReadBytes(length - header.Length)));
                }
                return iconDir;
            }
        }

        public void AddIcon(IconInfo iconInfo)
        {
            IconList.Add(iconInfo);
        }

        /// <summary>
        /// Finds the image for <paramref name="size"/> and <paramref name="bpp"/>, or null:
        /// Exact takes only that format; SameResolutionLowerColorDepth the deepest image of that size at or below bpp;
        /// Resize the image of that depth nearest in size; Closest the nearest in size, then in depth;
        /// ExplorerMode the SameResolutionLowerColorDepth image, else the Closest.
        /// </summary>
        public IconInfo FindIconInfo(Size size, short bpp, ConversionMode mode)
        {
            var sameSize = IconList.Where(info => info.CompareToResolution(size) == 0);
            switch (mode)
            {
                case ConversionMode.Exact:
                    return sameSize.FirstOrDefault(info => info.CompareToBpp(bpp) == 0);
                case ConversionMode.SameResolutionLowerColorDepth:
                    return Deepest(sameSize, bpp);
                case ConversionMode.Resize:
                    return Nearest(IconList.Where(info => info.CompareToBpp(bpp) == 0), size, bpp);
                case ConversionMode.ExplorerMode:
                    return Deepest(sameSize, bpp) ?? Nearest(IconList, size, bpp);
                default:
                    return Nearest(IconList, size, bpp);
            }
        }

        private static IconInfo Deepest(IEnumerable<IconInfo> icons, short bpp)
        {
            return icons.Where(info => info.CompareToBpp(bpp) <= 0).OrderByDescending(info => info.Bpp).FirstOrDefault();
        }

        private static IconInfo Nearest(IEnumerable<IconInfo> icons, Size size, short bpp)
        {
            return icons.OrderBy(info => Math.Abs(info.CompareToResolution(size))).ThenBy(info => Math.Abs(info.CompareToBpp(bpp))).FirstOrDefault();
        }

        /// <summary>
        /// Writes the images as ICO data.
        /// </summary>
        public void ConvertToIco(Stream outputStream)
        {
            using (BinaryWriter writer = new NonClosingBinaryWriter(outputStream))
            {
                writer.Write((short)0);
                writer.Write((short)1);
                writer.Write((short)IconList.Count);
                int offset = 6 + 16 * IconList.Count;
                foreach (IconInfo info in IconList)
                {
                    // The byte casts store a side of 256 as 0, and 256 colors as 0.
                    writer.Write((byte)info.ImageSize.Width);
                    writer.Write((byte)info.ImageSize.Height);
                    writer.Write((byte)(info.Bpp < 8 ? 1 << info.Bpp : 0));
                    writer.Write((byte)0);
                    writer.Write((short)1);
                    writer.Write(info.Bpp);
                    int length = info.Header.Length + info.Data.Length;
                    writer.Write(length);
                    writer.Write(offset);
                    offset += length;
                }
                foreach (IconInfo info in IconList)
                {
                    writer.Write(info.Header);
                    writer.Write(info.Data);
                }
            }
        }
    }
}
