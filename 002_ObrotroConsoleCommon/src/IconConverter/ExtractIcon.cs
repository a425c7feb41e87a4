using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Obrotro.Console.Common.IconConverter.Internal;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides methods to extract icons from ICO, EXE or DLL files.
    /// </summary>
    public static class ExtractIcon
    {
        /// <summary>
        /// Every registry read in this class goes through this signature: a root key plus path
        /// segments joined into one subkey.
        /// </summary>
        internal delegate string GetKeyDefaultValueInvoker(RegistryKey parent, params string[] path);

        internal static readonly GetKeyDefaultValueInvoker GetKeyDefaultValue = GetKeyDefaultValueImpl;

        /// <summary>
        /// Extracts the icons from ICO, EXE or DLL files.
        /// </summary>
        /// <param name="fileName">The source file path.</param>
        /// <param name="indexes">
        /// The indexes of the icons to be extracted where the index count starts from 0. 
        /// For ICO files, only the default index 0 is accepted.
        /// </param>
        /// <returns>An icon as ICO data array for each indexes are passed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is null.</exception>
        public static IList<byte[]> FromFile(string fileName, params int[] indexes)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            // Variables are expanded before opening, so registry DefaultIcon paths such as
            // "%SystemRoot%\x.dll" resolve.
            fileName = Environment.ExpandEnvironmentVariables(fileName);
            using (Stream inputStream = File.OpenRead(fileName))
            {
                return FromStreamInternal(inputStream, indexes);
            }
        }

        /// <summary>
        /// Extracts the icons from ICO, EXE or DLL files.
        /// </summary>
        /// <param name="stream">The source stream.</param>
        /// <param name="indexes">
        /// The indexes of the icons to be extracted where the index count starts from 0.
        /// For ICO files, only the default index 0 is accepted.
        /// </param>
        /// <returns>An icon as ICO data array for each indexes passed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> is null.</exception>
        public static IList<byte[]> FromStream(Stream stream, params int[] indexes)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            // The stream is wrapped because format detection jumps to absolute header offsets,
            // which forward-only input cannot do.
            return FromStreamInternal(SeekableStream.Create(stream), indexes);
        }

        /// <summary>
        /// Extracts the icons from ICO, EXE or DLL file.
        /// </summary>
        /// <param name="uri">The file URI.</param>
        /// <param name="indexes">
        /// The indexes of the icons to be extracted where the index count starts from 0. 
        /// For ICO files, only the default index 0 is accepted.
        /// </param>
        /// <returns>An icon as ICO data array for each indexes are passed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is null.</exception>
        public static IList<byte[]> FromUri(Uri uri, params int[] indexes)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (uri.IsFile)
                return FromFile(uri.LocalPath, indexes);
            using (WebClient client = new WebClient())
            using (Stream stream = client.OpenRead(uri))
            {
                return FromStream(stream, indexes);
            }
        }

        /// <summary>
        /// Extracts the icon from an associated icon of <paramref name="extension"/>.
        /// </summary>
        /// <param name="extension">The file extension of the registered file type.</param>
        /// <returns>An icon as ICO data array for the registered file type.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="extension"/> is null.</exception>
        public static IList<byte[]> FromFileType(string extension)
        {
            if (String.IsNullOrEmpty(extension))
                throw new ArgumentNullException("extension");
            byte[] data = FromFileTypeInternal(extension);
            // An unregistered type, or one without a usable icon, gives an empty list rather than
            // null.
            return data == null ? new byte[0][] : new byte[][] { data };
        }

        private static IList<byte[]> FromStreamInternal(Stream stream, int[] indexes)
        {
            // The non-closing reader leaves the caller's stream open. The using only releases the
            // reader.
            using (BinaryReader reader = new NonClosingBinaryReader(stream))
            {
                ushort reserved = reader.ReadUInt16();
                ushort type = reader.ReadUInt16();
                // An ICO file holds a single icon, so any index other than 0 is rejected.
                if (reserved == 0 && type == 1)
                {
                    if (indexes != null && indexes.Length > 0 && indexes.Any(idx => idx != 0))
                        throw new ArgumentException(CommonResources.InvalidIconIndex, "indexes");
                    return ExtractIconIco.FromIcoStream(reader);
                }
                if (reserved == 23117)
                {
                    // MZ header.
                    reader.BaseStream.Position = 0x3C;
                    // Offset 0x3C holds the absolute position of the next header, so the stream
                    // must be seekable here.
                    uint peHeaderOffset = reader.ReadUInt32();
                    reader.BaseStream.Position = peHeaderOffset;
                    ushort peHeader = reader.ReadUInt16();
                    // Icon libraries in this format take no index list; any non-empty list is
                    // rejected.
                    if (peHeader == 17742)
                    {
                        // ICL - 0x454E
                        if (indexes != null && indexes.Length > 0)
                            throw new ArgumentException(CommonResources.InvalidIconIndex, "indexes");
                        return ExtractIconIcl.FromIclStream(reader);
                    }
                    else if (peHeader == 17744 && reader.ReadUInt16() == 0000)
                    {
                        // EXE - 0x00004550
                        return ExtractIconExe.FromExeStream(reader, indexes);
                    }
                }
                else if ((type << 16) + reserved == IconLibrary.MAGIC_NUMBER)
                {
                    // The first two UInt16 values, recombined little-endian, form the library
                    // magic. ReadIconsInternal continues right after it.
                    List<byte[]> icons = new List<byte[]>(IconLibrary.ReadIconsInternal(reader));
                    if (indexes == null || indexes.Length == 0)
                        return icons;
                    // An index past the end of the library throws from the list indexer.
                    return indexes.Select(index => icons[index]).ToList();
                }
            }
            // Reached for unknown headers and also for MZ files whose inner header matches neither
            // branch.
            throw new NotSupportedException(CommonResources.InvalidFileFormat);
        }

        private static byte[] FromFileTypeInternal(string extension)
        {
            // A leading dot marks an extension, whose default value names the registered type key
            // that is used from here on.
            if (extension.StartsWith(".", StringComparison.Ordinal))
            {
                extension = GetKeyDefaultValue(Registry.ClassesRoot, extension);
                if (String.IsNullOrEmpty(extension))
                    return null;
            }
            string iconInfo = GetKeyDefaultValue(Registry.ClassesRoot, extension, "DefaultIcon");
            // Falls back one CurVer level when the type key has no DefaultIcon. The chain is not
            // followed further.
            if (String.IsNullOrEmpty(iconInfo))
            {
                extension = GetKeyDefaultValue(Registry.ClassesRoot, extension, "CurVer");
                if (String.IsNullOrEmpty(extension))
                    return null;
                iconInfo = GetKeyDefaultValue(Registry.ClassesRoot, extension, "DefaultIcon");
                if (String.IsNullOrEmpty(iconInfo))
                    return null;
            }
            // DefaultIcon is read as "path,index", the path perhaps in quotation marks. More than one
            // comma is treated as unusable, and a missing or non-numeric index becomes 0.
            string[] defaultIcon = iconInfo.Split(',');
            if (defaultIcon.Length > 2)
                return null;
            int iconIdx;
            if (defaultIcon.Length < 2 || !Int32.TryParse(defaultIcon[1].Trim(), out iconIdx))
                iconIdx = 0;
            IList<byte[]> icons = FromFile(defaultIcon[0].Trim().Trim('"'), iconIdx);
            return icons.FirstOrDefault();
        }

        private static string GetKeyDefaultValueImpl(RegistryKey parent, params string[] path)
        {
            // On Windows this separator is the backslash that registry paths use.
            var subkey = string.Join(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), path);
            using (RegistryKey key = parent.OpenSubKey(subkey, false))
            {
                // A missing key and a missing default value both give null.
                object value = key == null ? null : key.GetValue(null);
                return value == null ? null : value.ToString();
            }
        }
    }
}
