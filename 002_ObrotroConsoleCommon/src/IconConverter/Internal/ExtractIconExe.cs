/*
 * Pulls icon groups out of a Windows PE executable and rebuilds each one as a standalone .ico byte
 * buffer. FromExeStream reads the COFF file header at the reader's current position and finds the
 * .rsrc section. It then walks the three-level resource tree (type, ID, language) through
 * ReadRsrcDirectory and nested callbacks, which collect file offsets for icon images and icon
 * groups. Each selected group is then handed to ProcessIconGrpEntry, which writes an icon
 * directory followed by the image bytes. Every step seeks the shared reader to absolute offsets,
 * so its stream must be seekable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// Provides methods for pulling icons from executable files.
    /// </summary>
    internal static class ExtractIconExe
    {
        #region Subclasses

        /// <summary>
        /// Holds the .rsrc section's file offset (PointerToRawData) and its RVA (VirtualAddress);
        /// both are needed to turn RVAs from data entries into file offsets.
        /// </summary>
        private class ResourceSectionLocation
        {
            public long PointerToRawData
            {
                get;
                set;
            }

            public long VirtualAddress
            {
                get;
                set;
            }
        }

        /// <summary>
        /// The ID and byte length of one image named by a group entry, kept so the images can be
        /// appended after the whole directory is written.
        /// </summary>
        private struct ResourceInfo
        {
            public ushort Id;
            public uint Length;
        }

        internal class ResTableEntry
        {
            /// <summary>
            /// The resource ID taken from the type-level directory; several language instances of
            /// one ID produce several entries with the same Name.
            /// </summary>
            public int Name
            {
                get;
                set;
            }

            /// <summary>
            /// A file offset, already converted from the data entry's RVA by ReadRsrcDataEntry.
            /// </summary>
            public long OffsetToData
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Called once per entry of a directory with its ID, the file offset it points at, and
        /// whether that target is another directory.
        /// </summary>
        private delegate void DirectoryEntryAction(int Name, long RvaOfData, bool IsDirectory);

        #endregion Subclasses

        #region Constants

        // From Windows.h
        private const uint SizeOf_IMAGE_FILE_HEADER = 20;
        private const uint SizeOf_IMAGE_SECTION_HEADER = 40;
        private const uint SizeOf_IMAGE_RESOURCE_DIRECTORY = 16;
        private const uint SizeOf_IMAGE_RESOURCE_DIRECTORY_ENTRY = 8;

        // From WinUser.h
        private const int RT_ICON = 3;
        /// <summary>
        /// Only these two resource types are followed below the root directory; every other type is
        /// ignored.
        /// </summary>
        private const int RT_GROUP_ICON = 14;

        #endregion Constants

        /// <summary>
        /// Extracts icons from the specified binary reader containing an executable image into a list of byte buffers.
        /// </summary>
        /// <param name="reader">The binary reader from which to extract the icons.</param>
        /// <param name="indexes">The indexes of the icons that will be extracted. If <b>null</b> or empty then all the icons will be extracted.</param>
        /// <returns>Returns a list of byte buffers containing the extracted icons.</returns>
        public static IList<byte[]> FromExeStream(BinaryReader reader, int[] indexes)
        {
            var icons = new List<byte[]>();
            // The reader must already sit at the start of the file header: the first two skipped
            // bytes are the machine field, then the section count, then 12 skipped bytes before
            // the optional header size.
            long peHeaderPosition = reader.Position();
            reader.Skip(sizeof(ushort));

            var numberOfSections = reader.ReadUInt16();
            reader.Skip(12);
            var sizeOfOptionalHeader = reader.ReadUInt16();

            // Section headers come after the 20-byte file header and the variable-length optional
            // header, so the optional header size read above decides where they start.
            var sectionTablePosition = peHeaderPosition + SizeOf_IMAGE_FILE_HEADER;
            var sectionHeaderOffset = sectionTablePosition + sizeOfOptionalHeader;

            var resourceSectionLocation = GetResourceSectionLocation(reader, sectionHeaderOffset, numberOfSections);
            if (resourceSectionLocation == null)
            {
                // An executable without a .rsrc section yields an empty list rather than an error.
                return icons;
            }

            var iconResources = new List<ResTableEntry>();
            var iconGrpResources = new List<ResTableEntry>();
            ReadRsrcRootDirectory(reader, resourceSectionLocation, iconResources, iconGrpResources);

            // With no indexes, groups are processed in directory order; otherwise FindIndexes
            // yields them lazily during the foreach below.
            var grps = indexes == null || indexes.Length == 0 ? iconGrpResources : FindIndexes(iconGrpResources, indexes);
            foreach (var iconGrpResource in grps)
            {
                ProcessIconGrpEntry(reader, iconGrpResource, iconResources, icons);
            }

            return icons;
        }

        /// <summary>
        /// A non-negative index picks a group by position in the list; a negative one picks the
        /// first group whose resource ID is its absolute value, so {0, -101} yields the first group
        /// and then the group with ID 101. First throws when no ID matches, and an index beyond the
        /// list throws too.
        /// </summary>
        private static IEnumerable<ResTableEntry> FindIndexes(IList<ResTableEntry> resTableEntries, IEnumerable<int> indexes)
        {
            foreach (var idx in indexes)
                if (idx < 0)
                {
                    yield return resTableEntries.First(entry => entry.Name == -idx);
                }
                else yield return resTableEntries[idx];
        }

        private static ResourceSectionLocation GetResourceSectionLocation(BinaryReader reader, long SecHdrOffset, ushort NumberOfSections)
        {
            for (int i = 0; i < NumberOfSections; i++)
            {
                // Get the name of the Section
                reader.MoveTo(SecHdrOffset + (i * SizeOf_IMAGE_SECTION_HEADER));
                // The eight-byte name field is cut at its first NUL, so ".rsrc" padded with zeros
                // compares equal.
                var name = new string(reader.ReadChars(8).TakeWhile(ch => ch != '\0').ToArray());

                // If it's not the '.rsrc' Section, continue to the next Section
                if (!string.Equals(name, ".rsrc", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Skips VirtualSize and SizeOfRawData around the two fields read; the first
                // matching section wins.
                reader.Skip(4);
                var virtualAddress = reader.ReadUInt32();
                reader.Skip(4);
                var pointerToRawData = reader.ReadUInt32();

                return new ResourceSectionLocation
                    {
                        PointerToRawData = pointerToRawData,
                        VirtualAddress = virtualAddress
                    };
            }

            return null;
        }

        private static void ReadRsrcDirectory(BinaryReader reader, long PointerToResourceData, long RsrcDirectoryOffset, DirectoryEntryAction directoryEntryAction)
        {
            // The first 12 bytes of a directory are skipped to reach the named and ID entry
            // counts; the entries begin right after the 16-byte header.
            reader.MoveTo(RsrcDirectoryOffset + 12);
            var numNameEntries = reader.ReadUInt16();
            var numIdEntries = reader.ReadUInt16();
            var numOfEntries = numNameEntries + numIdEntries;

            var entryOffset = RsrcDirectoryOffset + SizeOf_IMAGE_RESOURCE_DIRECTORY;

            // For each of the Entries iterate...
            for (int i = 0; i < numOfEntries; i++)
            {
                // Each entry is reached by an absolute seek because the callback can recurse into
                // subdirectories and leave the reader elsewhere.
                reader.MoveTo(entryOffset + (i * SizeOf_IMAGE_RESOURCE_DIRECTORY_ENTRY));

                int Name = reader.ReadInt32();
                var OffsetToData = reader.ReadUInt32();
                var IsDirectory = ((OffsetToData & 0x80000000) != 0);
                // The low 31 bits are relative to the start of the resource section, so adding its
                // file offset gives a file position; e.g. 0x80000018 means a subdirectory at
                // PointerToRawData + 0x18.
                var RvaOfData = PointerToResourceData + (OffsetToData & 0x7FFFFFFF);

                directoryEntryAction(Name, RvaOfData, IsDirectory);
            }
        }

        private static void ReadRsrcRootDirectory(BinaryReader reader, ResourceSectionLocation resourceSectionLocation, ICollection<ResTableEntry> iconResources, ICollection<ResTableEntry> iconGrpResources)
        {
            // Parse the '.rsrc' Section which represents an IMAGE_RESOURCE_DIRECTORY structure
            ReadRsrcDirectory(reader, resourceSectionLocation.PointerToRawData, resourceSectionLocation.PointerToRawData,
                (Name, RvaOfData, IsDirectory) =>
                    {
                        if (!IsDirectory)
                            return;

                        ICollection<ResTableEntry> currentResources;

                        switch (Name)
                        {
                            case RT_ICON:
                                currentResources = iconResources;
                                break;
                            case RT_GROUP_ICON:
                                currentResources = iconGrpResources;
                                break;
                            default:
                                return;
                        }

                        // The type-level directory lists one subdirectory per resource ID.
                        ReadRsrcTypeDirectory(reader, resourceSectionLocation, RvaOfData, currentResources);
                    });
        }

        private static void ReadRsrcTypeDirectory(BinaryReader reader, ResourceSectionLocation resourceSectionLocation, long RsrcDirectoryOffset, ICollection<ResTableEntry> currentResources)
        {
            // Parse the Resource Type Sub-Directory which represents an IMAGE_RESOURCE_DIRECTORY structure
            ReadRsrcDirectory(reader, resourceSectionLocation.PointerToRawData, RsrcDirectoryOffset,
                (Name, RvaOfData, IsDirectory) =>
                    {
                        // Entries at this level are expected to be subdirectories of language
                        // instances; leaf entries here are skipped.
                        if (!IsDirectory) 
                            return;

                        // The currently scanned resource is a folder containing a list of
                        // file Instances of this resource. We'll proceed scanning each Instance.
                        ReadRsrcInstanceDirectory(reader, resourceSectionLocation, RvaOfData, currentResources, Name);
                    });
        }

        /// <summary>
        /// The ID from the level above is carried down as currentName, since the language-level
        /// entries carry language IDs instead.
        /// </summary>
        private static void ReadRsrcInstanceDirectory(BinaryReader reader, ResourceSectionLocation resourceSectionLocation, long RsrcDirectoryOffset, ICollection<ResTableEntry> currentResources, int currentName)
        {
            // Parse the Resource Instance Sub-Directory which represents an IMAGE_RESOURCE_DIRECTORY structure
            ReadRsrcDirectory(reader, resourceSectionLocation.PointerToRawData, RsrcDirectoryOffset,
                (Name, RvaOfData, IsDirectory) =>
                    {
                        // Only leaf entries (data entries) are read at the language level.
                        if (IsDirectory)
                            return;

                        // The currently scanned resource is an actual file Instance, and not a folder.
                        ReadRsrcDataEntry(reader, currentName, RvaOfData, resourceSectionLocation, currentResources);
                    });
        }

        private static void ReadRsrcDataEntry(BinaryReader reader, int Name, long RvaOfData, ResourceSectionLocation resourceSectionLocation, ICollection<ResTableEntry> currentResources)
        {
            // Parse the Resource Data Entry Structure (the actual file Instance contents)
            reader.MoveTo(RvaOfData);
            var OffsetToData = reader.ReadUInt32();
            // OffsetToData is an RVA; subtracting (VirtualAddress - PointerToRawData) gives its
            // file offset, e.g. VirtualAddress 0x5000, PointerToRawData 0x2000, RVA 0x5100 gives
            // 0x2100.
            var DataStartPointer = resourceSectionLocation.VirtualAddress - resourceSectionLocation.PointerToRawData;

            currentResources.Add(new ResTableEntry
                                 {
                                     Name = Name,
                                     OffsetToData = OffsetToData - DataStartPointer
                                 });
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Object is disposed only once.")]
        internal static void ProcessIconGrpEntry(BinaryReader reader, ResTableEntry iconGrpEntry, IEnumerable<ResTableEntry> iconResources, ICollection<byte[]> icos)
        {
            try
            {
                using (var mStream = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(mStream))
                    {
                        // A group offset outside the stream adds nothing to icos.
                        if (iconGrpEntry.OffsetToData < 0 || iconGrpEntry.OffsetToData >= reader.BaseStream.Length)
                        {
                            return;
                        }

                        reader.MoveTo(iconGrpEntry.OffsetToData);
                        var wReserved = reader.ReadUInt16();
                        var wType = reader.ReadUInt16();
                        // A type other than 1 drops the whole group without output.
                        if (wType != 1)
                        {
                            // This is not an Icon resource!!!
                            return;
                        }
                        var wCount = reader.ReadUInt16();

                        writer.Write(wReserved);
                        writer.Write(wType);
                        writer.Write(wCount);

                        var resourceInfoLst = new List<ResourceInfo>(wCount);
                        // Image data starts after the 6-byte icon header and one 16-byte directory
                        // entry per image; e.g. two images of 744 and 2216 bytes get offsets 38
                        // and 782.
                        var offset = 6 + (SizeOf_IMAGE_RESOURCE_DIRECTORY * wCount);
                        for (int ii = 0; ii < wCount; ii++)
                        {
                            var bWidth = reader.ReadByte();
                            var bHeight = reader.ReadByte();
                            var bColorCount = reader.ReadByte();
                            var bReserved = reader.ReadByte();
                            var wPlanes = reader.ReadUInt16();
                            var wBitCount = reader.ReadUInt16();
                            var dwBytesInRes = reader.ReadUInt32();
                            var nId = reader.ReadUInt16();

                            writer.Write(bWidth);
                            writer.Write(bHeight);
                            writer.Write(bColorCount);
                            writer.Write(bReserved);
                            writer.Write(wPlanes);
                            writer.Write(wBitCount);
                            writer.Write(dwBytesInRes);
                            // The running image offset takes the place of the two-byte resource
                            // ID, turning the 14-byte group entry into a 16-byte icon directory
                            // entry.
                            writer.Write(offset);
                            offset += dwBytesInRes;

                            resourceInfoLst.Add(new ResourceInfo { Id = nId, Length = dwBytesInRes });
                        }

                        foreach (var res in resourceInfoLst)
                        {
                            // Images are matched by resource ID; when several language instances
                            // share an ID the first collected one is used.
                            var iconDataBlock = iconResources.FirstOrDefault(entry => entry.Name == res.Id);
                            if (iconDataBlock == null)
                            {
                                // Any missing or out-of-range image returns before icos.Add, so a
                                // group is added whole or not at all.
                                return;
                            }

                            // the resource data has to lie within the EXE
                            var dataOffset = iconDataBlock.OffsetToData;
                            // Comparing against the remaining length rather than adding dataOffset
                            // + Length keeps the range check free of overflow.
                            if (dataOffset < 0 || res.Length > reader.BaseStream.Length - dataOffset)
                            {
                                return;
                            }

                            // read resource from the EXE that has the same ID as found in the .ico file
                            reader.MoveTo(dataOffset);
                            writer.Write(reader.ReadBytes((int)res.Length));
                        }
                    }
                    // ToArray runs after the writer's disposal has closed mStream, which
                    // MemoryStream still permits.
                    icos.Add(mStream.ToArray());
                }
            }
            catch (EndOfStreamException)
            {
                // Just skip this resource since it is most likely corrupt
                return;
            }
        }
    }
}
