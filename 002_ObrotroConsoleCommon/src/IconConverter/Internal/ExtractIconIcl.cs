using System.Collections.Generic;
using System.IO;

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
            var icons = new List<ExtractIconExe.ResTableEntry>();
            var groups = new List<ExtractIconExe.ResTableEntry>();
            // TYPEINFO entries (type, count, reserved), each followed by its NAMEINFO entries
            // (offset, length, flags, id, handle, usage), until a type of 0.
            for (int type = reader.ReadUInt16(); type != 0; type = reader.ReadUInt16())
            {
                int count = reader.ReadUInt16();
                reader.Skip(4);
                for (int i = 0; i < count; i++)
                {
                    // Offsets are counted in units of 2^alignShift bytes; the group gives each image's own length.
                    var entry = new ExtractIconExe.ResTableEntry { OffsetToData = (long)reader.ReadUInt16() << alignShift };
                    reader.Skip(4);
                    entry.Name = reader.ReadUInt16() & 0x7FFF;
                    reader.Skip(4);
                    if (type == RT_ICON)
                        icons.Add(entry);
                    else if (type == RT_GROUP_ICON)
                        groups.Add(entry);
                }
            }
            // The groups are built into ICO data as in an executable's resources.
            var icos = new List<byte[]>();
            foreach (var group in groups)
                ExtractIconExe.ProcessIconGrpEntry(reader, group, icons, icos);
            return icos;
        }
    }
}
