/*
 * One skin record: width, height and bit depth as ints, then the file name in a 64-byte
 * zero-padded field, 76 bytes in all.
 */
using System.IO;

namespace Ucx2Mdx
{
    public struct MdxSkin
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int BitDepth { get; set; }
        public string FileName { get; set; }

        public void Serialize(BinaryWriter bw)
        {
            bw.Write(Width);
            bw.Write(Height);
            bw.Write(BitDepth);
            bw.WriteFixedString(FileName, MdxConstants.MaxTexFileNameLength);
        }
    }
}
