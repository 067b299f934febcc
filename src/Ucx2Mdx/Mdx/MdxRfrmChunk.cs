/*
 * Writes the RFRM chunk: frame info, vertex count, triangle count, the vertices, three texture
 * coordinates per triangle, then one skin byte per triangle.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ucx2Mdx
{
    public class MdxRfrmChunk : AscfChunk
    {
        public MdxFrameInfo FrameInfo { get; set; }
        public List<MdxVert> Vertices { get; }
        public List<MdxTVert> BaseTris { get; }
        public List<byte> TriSkins { get; }
    
        public MdxRfrmChunk( string name ) : base(MdxConstants.RfrmLabel, 1, name)
        {
            FrameInfo = new MdxFrameInfo();
            Vertices = new List<MdxVert>();
            BaseTris = new List<MdxTVert>();
            TriSkins = new List<byte>();
        }

        public override void Serialize(BinaryWriter bw)
        {
            FrameInfo.Serialize(bw);

            bw.Write(Vertices.Count);
            // BaseTris holds three entries per triangle, so 300 entries give a count of 100.
            bw.Write(BaseTris.Count / 3);

            foreach (var vert in Vertices)
            {
                vert.Serialize(bw);
            }

            foreach (var tri in BaseTris)
            {
                tri.Serialize(bw);
            }

            foreach (var skin in TriSkins)
            {
                bw.Write(skin);
            }
        }
    }
}
