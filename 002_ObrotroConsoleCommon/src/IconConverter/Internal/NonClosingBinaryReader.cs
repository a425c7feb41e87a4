using System.IO;
using System.Text;

namespace Obrotro.Console.Common.IconConverter.Internal
{
    /// <summary>
    /// A <see cref="BinaryReader"/> whose disposal leaves the underlying stream open.
    /// </summary>
    internal class NonClosingBinaryReader : BinaryReader
    {
        public NonClosingBinaryReader(Stream input)
            : base(input, new UTF8Encoding(), true)
        {
        }
    }
}
