namespace Obrotro.Console.Common.IconConverter.Internal
{
    using System.IO;

    /// <summary>
    /// Provides some useful extensions to the <see cref="T:System.Io.BinaryWriter"/> and <see cref="T:System.Io.BinaryReader"/> classes.
    /// </summary>
    internal static class ReaderExtension
    {
        /// <summary>
        /// Gets the position of the reader in the base stream.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The position of the reader.</returns>
        public static long Position(this BinaryReader reader)
        {
            return reader.BaseStream.Position;
        }

        /// <summary>
        /// Moves the reader to the specified position in the base stream.
        /// </summary>
        /// <param name="reader">The reader to move.</param>
        /// <param name="position">The position to move to.</param>
        public static void MoveTo(this BinaryReader reader, long position)
        {
            // This sets the underlying stream's position directly, so the stream must support
            // seeking. A position past the end is accepted, and later reads of fixed-size values
            // then throw EndOfStreamException.
            reader.BaseStream.Position = position;
        }

        /// <summary>
        /// Moves the reader forward the specified number of bytes in the base stream.
        /// </summary>
        /// <param name="reader">The reader to move.</param>
        /// <param name="numBytes">The number of bytes to skip.</param>
        public static void Skip(this BinaryReader reader, int numBytes)
        {
            // A negative count moves backward.
            reader.BaseStream.Position += numBytes;
        }
    }
}
