/*
 * 16-byte triangle record: three short vertex indices, three ushort fields E0 to E2, a short of
 * flags and two bytes. AddTris sets only the vertex indices.
 */
using System.IO;

namespace Ucx2Mdx
{
    public struct MdxTri
    {
        public short V0, V1, V2;
        public ushort E0, E1, E2;
        public short Flags;
        public byte Aux1, Aux2;

        public void Serialize(BinaryWriter bw)
        {
            bw.Write(V0);
            bw.Write(V1);
            bw.Write(V2);
            bw.Write(E0);
            bw.Write(E1);
            bw.Write(E2);
            bw.Write(Flags);
            bw.Write(Aux1);
            bw.Write(Aux2);
        }
    }
}
