/*
 * Writes a run of vertices: VertexIndex with bit 0x2000 set, a short count, then 8 bytes per
 * vertex. For example, index 0 with 100 vertices writes 0x2000, 100, then 800 bytes.
 */
using System.Collections.Generic;
using System.IO;

namespace Ucx2Mdx
{
    public class MdxFrmdGroupVertexCommand : MdxFrmdVertexCommand
    {
        public short VertexIndex { get; set; }
        public List<MdxVert> Vertices { get; }

        public MdxFrmdGroupVertexCommand()
        {
            Vertices = new List<MdxVert>();
        }
    
        public override void Serialize(BinaryWriter bw)
        {
            bw.Write((short) (VertexIndex | 0x2000));
            bw.Write((short) Vertices.Count);

            foreach (var vert in Vertices)
            {
                vert.Serialize(bw);
            }
        }
    }
}
