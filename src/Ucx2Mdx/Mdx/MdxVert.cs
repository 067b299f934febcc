/*
 * 8-byte vertex record written in field order with the group byte first. AddFrmd and AddRfrm copy
 * position and group from UMeshVert and set the normal to (0,0,127) and the mount index to 0.
 */
using System.IO;

namespace Ucx2Mdx
{
    public struct MdxVert
    {
        public byte GroupNum;
        public byte X, Y, Z;
        public byte NormalX, NormalY, NormalZ;
        public byte MountIndex;

        public void Serialize(BinaryWriter bw)
        {
            bw.Write(GroupNum);
            bw.Write(X);
            bw.Write(Y);
            bw.Write(Z);
            bw.Write(NormalX);
            bw.Write(NormalY);
            bw.Write(NormalZ);
            bw.Write(MountIndex);
        }
    }
}
