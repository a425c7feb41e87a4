using System.IO;
using System.Text;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// A <see cref="BinaryWriter"/> whose disposal flushes but leaves the underlying stream open.
    /// </summary>
    internal class NonClosingBinaryWriter : BinaryWriter
    {
        public NonClosingBinaryWriter(Stream output)
            : base(output, new UTF8Encoding(), true)
        {
        }
    }
}
