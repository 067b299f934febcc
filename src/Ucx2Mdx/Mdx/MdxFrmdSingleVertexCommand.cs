/*
 * Writes one vertex: VertexIndex with bit 0x1000 set, then the vertex's 8 bytes.
 */
using System.IO;

namespace Ucx2Mdx
{
    public class MdxFrmdSingleVertexCommand : MdxFrmdVertexCommand
    {
        public short VertexIndex { get; set; }
        public MdxVert Vertex { get; set; }

        public override void Serialize(BinaryWriter bw)
        {
            bw.Write((short) (VertexIndex | 0x1000));
            Vertex.Serialize(bw);
        }
    }
}
