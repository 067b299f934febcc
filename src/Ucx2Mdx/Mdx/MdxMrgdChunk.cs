/*
 * MRGD chunk named MainMRGD: its body is the mesh's MRGPlayData bytes with no length prefix, so
 * its size is the length given in the chunk directory.
 */
using System.IO;

namespace Ucx2Mdx
{
    public class MdxMrgdChunk : AscfChunk
    {
        public byte[] Data { get; }

        public MdxMrgdChunk(byte[] data) : base(MdxConstants.MrgdLabel, 1, "MainMRGD")
        {
            Data = data;
        }
        
        public override void Serialize(BinaryWriter bw)
        {
            bw.Write(Data);
        }
    }
}
