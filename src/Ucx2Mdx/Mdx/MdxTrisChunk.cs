/*
 * TRIS chunk named MainTRIS: a triangle count, then 16-byte records in list order, so 100
 * triangles make a 1604-byte body.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ucx2Mdx
{
    public class MdxTrisChunk : AscfChunk
    {
        public List<MdxTri> Tris { get; }

        public MdxTrisChunk() : base(MdxConstants.TrisLabel, 1, "MainTRIS")
        {
            Tris = new List<MdxTri>();
        }

        public override void Serialize(BinaryWriter bw)
        {
            bw.Write(Tris.Count);
            
            foreach (var tri in Tris)
            {
                tri.Serialize(bw);
            }
        }
    }
}
