using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.Console.Common.IconConverter.Internal;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common.IconConverter
{
    /// <summary>
    /// Provides methods to write and read an icon from or to an icon library file.
    /// </summary>
    public static class IconLibrary
    {
        /// <summary>
        /// Marks library files. It is compared as one Int32 here and as two UInt16 values in
        /// ExtractIcon.
        /// </summary>
        internal const int MAGIC_NUMBER = 1263357780;

        /// <summary>
        /// Writes ICO data array into an icon library file.
        /// </summary>
        /// <param name="fileName">The destination icon library file.</param>
        /// <param name="icons">The ICO data array list to write.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="icons"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid ICO data was contained in <paramref name="icons"/>.</exception>
        public static void WriteIcons(string fileName, IEnumerable<byte[]> icons)
        {
            using (Stream outputStream = File.Create(fileName))
            {
                WriteIcons(outputStream, icons);
            }
        }

        /// <summary>
        /// Writes ICO data array into an icon library file stream.
        /// </summary>
        /// <param name="outputStream">The stream to write an icon library.</param>
        /// <param name="icons">The ICO data array list to write.</param>
        /// <exception cref="ArgumentNullException"><paramref name="outputStream"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="icons"/> is null.</exception>
        /// <exception cref="ArgumentException">Invalid ICO data was contained in <paramref name="icons"/>.</exception>
        public static void WriteIcons(Stream outputStream, IEnumerable<byte[]> icons)
        {
            if (outputStream == null)
                throw new ArgumentNullException("outputStream");
            if (icons == null)
                throw new ArgumentNullException("icons");
            // Every item is parsed before anything is written, so one invalid ICO throws without
            // leaving a partial library in outputStream.
            List<byte[]> iconArray = icons.ToList();
            int count = 0;
            foreach (byte[] data in iconArray)
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    IconDir.FromStream(stream);
                }
                count++;
            }
            // Step 1. Header
            using (BinaryWriter writer = new NonClosingBinaryWriter(outputStream))
            {
                writer.Write(MAGIC_NUMBER);
                // The header is four Int32 values (magic, header size 16, entry size 8, count), 16
                // bytes in all.
                writer.Write(16);
                writer.Write(8);
                writer.Write(count);
                // Data starts after the header and the table. For example, 3 icons put the first
                // icon at 16 + 24 = 40.
                int offset = 16 + 8 * count;
                foreach (byte[] data in iconArray)
                {
                    writer.Write(offset);
                    writer.Write(data.Length);
                    offset += data.Length;
                }
                // Step 2. Body
                foreach (byte[] data in iconArray)
                {
                    writer.Write(data);
                }
            }
        }

        /// <summary>
        /// Reads ICO data array from an icon library file.
        /// </summary>
        /// <param name="fileName">The icon libaray file to read.</param>
        /// <returns>The ICO data array list read from an icon library.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="fileName"/> is null.</exception>
        public static IEnumerable<byte[]> ReadIcons(string fileName)
        {
            using (Stream inputStream = File.OpenRead(fileName))
            {
                return ReadIcons(inputStream);
            }
        }

        /// <summary>
        /// Reads ICO data array from an icon library stream.
        /// </summary>
        /// <param name="inputStream">The icon libaray stream.</param>
        /// <returns>The ICO data array list read from an icon library.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="inputStream"/> is null.</exception>
        public static IEnumerable<byte[]> ReadIcons(Stream inputStream)
        {
            using (BinaryReader reader = new NonClosingBinaryReader(inputStream))
            {
                // Is an icon library file?
                if (reader.ReadInt32() != MAGIC_NUMBER)
                    throw new InvalidDataException();
                // The lazy sequence is copied here because the reader is released when the using
                // ends.
                return new List<byte[]>(ReadIconsInternal(reader));
            }
        }

        /// <summary>
        /// The caller has already consumed the magic. Extra header or entry bytes beyond the
        /// minimum sizes are skipped.
        /// </summary>
        internal static IEnumerable<byte[]> ReadIconsInternal(BinaryReader reader)
        {
            // Step 1. Header
            int offset = reader.ReadInt32();
            if (offset < 16)
                throw new InvalidDataException();
            int size = reader.ReadInt32();
            int count = reader.ReadInt32();
            if (size < 8 || count < 0)
                throw new InvalidDataException();
            if (16 < offset)
                reader.ReadBytes(offset - 16);
            Stream baseStream = reader.BaseStream;
            // On seekable streams, a count whose table cannot fit in the remaining bytes is
            // rejected before any entries are read.
            if (baseStream.CanSeek && (long)size * count > baseStream.Length - baseStream.Position)
                throw new InvalidDataException();
            List<int> offsets = new List<int>(), sizes = new List<int>();
            for (int i = 0; i < count; i++)
            {
                offsets.Add(reader.ReadInt32());
                sizes.Add(reader.ReadInt32());
                if (offsets[i] < 0 || sizes[i] < 0)
                    throw new InvalidDataException();
                if (size > 8)
                    reader.ReadBytes(size - 8);
            }
            // Step 2. Body
            int streamPosition = offset + size * count;
            for (int i = 0; i < count; i++)
            {
                if (streamPosition < offsets[i])
                    reader.ReadBytes(offsets[i] - streamPosition);
                streamPosition = offsets[i];
                // This runs lazily: each icon is read only when enumerated, and the reader must
                // still be open then.
                yield return reader.ReadBytes(sizes[i]);
                streamPosition += sizes[i];
            }
        }
    }
}
