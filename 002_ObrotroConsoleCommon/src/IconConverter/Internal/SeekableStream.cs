using System.IO;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// Provides a stream that can jump to absolute offsets.
    /// </summary>
    internal static class SeekableStream
    {
        /// <summary>
        /// Returns a seekable stream as it is; otherwise copies the rest of it into memory.
        /// </summary>
        public static Stream Create(Stream stream)
        {
            if (stream.CanSeek)
                return stream;
            MemoryStream memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
