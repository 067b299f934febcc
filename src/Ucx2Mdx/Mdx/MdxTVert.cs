/*
 * Texture coordinate pair written as two shorts; AddRfrm fills them from byte UVs, so the values
 * are 0 to 255.
 */
using System.IO;

namespace Ucx2Mdx
{
    public struct MdxTVert
    {
        public short S, T;

        public void Serialize(BinaryWriter bw)
        {
            bw.Write(S);
            bw.Write(T);
        }
    }
}
