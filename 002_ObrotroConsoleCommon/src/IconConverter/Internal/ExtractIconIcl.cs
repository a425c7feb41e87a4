using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// Provides a method for pulling icons from icon library (16-bit NE) files.
    /// </summary>
    internal static class ExtractIconIcl
    {
        // From WinUser.h, with the bit that marks a numbered type in an NE resource table.
        private const int RT_ICON = 0x8003;
        private const int RT_GROUP_ICON = 0x800E;

        /// <summary>
        /// Extracts every icon group of the file into ICO data.
        /// </summary>
        /// <param name="reader">The binary reader standing after the "NE" signature.</param>
        /// <returns>A list of ICO data, one for each icon group.</returns>
        public static IList<byte[]> FromIclStream(BinaryReader reader)
        {
            // The resource table's offset, at 0x24 of the NE header, is relative to that header.
            long neHeaderPosition = reader.Position() - 2;
            reader.MoveTo(neHeaderPosition + 0x24);
            reader.MoveTo(neHeaderPosition + reader.ReadUInt16());
            int alignShift = reader.ReadUInt16();
            var icons = new Dictionary<int, byte[]>();
            var groups = new List<byte[]>();
            // TYPEINFO entries (type, count, reserved), each followed by its NAMEINFO entries
            // (offset, length, flags, id, handle, usage), until a type of 0.
            for (int type = reader.ReadUInt16(); type != 0; type = reader.ReadUInt16())
            {
                int count = reader.ReadUInt16();
                reader.Skip(4);
                for (int i = 0; i < count; i++)
                {
                    // Offsets and lengths are counted in units of 2^alignShift bytes.
                    long offset = (long)reader.ReadUInt16() << alignShift;
                    int length = reader.ReadUInt16() << alignShift;
                    reader.Skip(2);
                    int id = reader.ReadUInt16() & 0x7FFF;
                    reader.Skip(4);
                    if (type != RT_ICON && type != RT_GROUP_ICON)
                        continue;
                    long next = reader.Position();
                    reader.MoveTo(offset);
                    if (type == RT_ICON)
                        icons[id] = reader.ReadBytes(length);
                    else
                        groups.Add(reader.ReadBytes(length));
                    reader.MoveTo(next);
                }
            }
            return groups.Select(group => ToIco(group, icons)).ToList();
        }

        /// <summary>
        /// Builds ICO data from a group (GRPICONDIR, whose 14-byte entries end in an icon id
        /// where ICO entries hold a 4-byte offset) and the icon images it names.
        /// </summary>
        private static byte[] ToIco(byte[] group, IDictionary<int, byte[]> icons)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new NonClosingBinaryWriter(stream))
                {
                    int count = BitConverter.ToUInt16(group, 4);
                    writer.Write(group, 0, 6);
                    int offset = 6 + 16 * count;
                    for (int i = 0; i < count; i++)
                    {
                        writer.Write(group, 6 + 14 * i, 12);
                        writer.Write(offset);
                        offset += BitConverter.ToInt32(group, 6 + 14 * i + 8);
                    }
                    // Images were read in whole alignment units; only their own length is kept.
                    for (int i = 0; i < count; i++)
                        writer.Write(icons[BitConverter.ToUInt16(group, 6 + 14 * i + 12)], 0, BitConverter.ToInt32(group, 6 + 14 * i + 8));
                }
                return stream.ToArray();
            }
        }
    }
}
