/*
 * Writes a string as exactly length bytes of ASCII, zero-padded; a null value or one longer than
 * length makes GetBytes throw.
 */
using System.IO;
using System.Text;

namespace Ucx2Mdx
{
    public static class BinaryWriterExtensions
    {
        public static void WriteFixedString( this BinaryWriter bw, string value, int length )
        {
            var buffer = new byte[length];
            Encoding.ASCII.GetBytes(value, 0, value.Length, buffer, 0);
            bw.Write(buffer);
        }
    }
}
