/*
 * Collects chunks and writes them as one file: a 32-byte header, the chunk bodies one after
 * another, then a directory with one 48-byte entry per chunk. The Add methods turn parts of a
 * deserialized UMesh into chunks and append them to Entries. The name map passed to AddFseq,
 * AddFrmd and AddRfrm must hold every frame index from 0 to AnimFrames-1, as GenerateFrameNames
 * provides. Serialize fills in the header's size and directory offset last, by seeking back, so
 * the target stream must support seeking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UELib;

namespace Ucx2Mdx
{
    public class AscfFile
    {
        public const short AscfVersion = 3;
        public const short DnxmVersion = 5;
    
        public List<AscfChunk> Entries { get; }

        public AscfFile()
        {
            Entries = new List<AscfChunk>();
        }
    
        /// <summary>
        /// The header holds two int magics, two short versions, then five ints: total length and
        /// directory offset (both patched at the end), chunk count and two zeros.
        /// </summary>
        public void Serialize(BinaryWriter bw)
        {
            bw.Write(MdxConstants.AscfHeader);
            bw.Write(MdxConstants.DnxmHeader);
            bw.Write(AscfVersion);
            bw.Write(DnxmVersion);
            // When the file starts at position 0 this is 12, the position of the total-length slot
            // that is patched at the end.
            var ascfHeaderOffset = (uint) bw.BaseStream.Position;
            bw.Write(0);
            bw.Write(0); // DirectoryOffset    
            bw.Write(Entries.Count); // DirectoryCount
            bw.Write(0);
            bw.Write(0);
        
            var chunkWriteData = new ChunkWriteData[Entries.Count];

            for (int i = 0; i < Entries.Count; i++)
            {
                // Offsets are stream positions, which equal file offsets because Main writes into
                // a freshly created file; lengths cover only what each chunk's Serialize writes.
                chunkWriteData[i].Offset = (uint) bw.BaseStream.Position;
            
                Entries[i].Serialize(bw);

                chunkWriteData[i].Length = (uint) bw.BaseStream.Position - chunkWriteData[i].Offset;
            }

            // The directory follows the last chunk body. Each entry holds label, offset, length,
            // version, three zero bytes and a 32-byte instance name.
            var chunkDirectoryOffset = (uint) bw.BaseStream.Position;
            for (int i = 0; i < Entries.Count; i++)
            {
                bw.Write(Entries[i].ChunkLabel);
                bw.Write(chunkWriteData[i].Offset);
                bw.Write(chunkWriteData[i].Length);
                bw.Write(Entries[i].ChunkVersion);
                bw.Write((byte) 0);
                bw.Write((byte) 0);
                bw.Write((byte) 0);
                // Instance names must be ASCII and at most 32 characters long, because
                // WriteFixedString throws on a longer value.
                bw.WriteFixedString(Entries[i].ChunkInstance, 32);
            }
            
            bw.BaseStream.Position = ascfHeaderOffset;
            // Stream length now includes the directory. For example, a 32-byte header, one
            // 100-byte chunk and one 48-byte entry give length 180 and directory offset 132.
            bw.Write((uint) bw.BaseStream.Length);
            bw.Write(chunkDirectoryOffset);
        }
    
        /// <summary>
        /// The MRGD chunk is added only when the mesh has play data, so a mesh without it has no
        /// MRGD chunk.
        /// </summary>
        public void AddMrgd(UMesh mesh)
        {
            if(mesh.MRGPlayData.Count > 0)
                Entries.Add(new MdxMrgdChunk(mesh.MRGPlayData.ToArray()));
        }
    
        /// <summary>
        /// Adds one FSEQ chunk per animation sequence, including those GenerateFrameNames skipped,
        /// whose frames still have names. Frame blocks come before trigger blocks, and a frame
        /// index missing from the map throws KeyNotFoundException.
        /// </summary>
        public void AddFseq(UMesh mesh, Dictionary<int, string> frameNames)
        {
            foreach (var animSeq in mesh.AnimSeqs)
            {
                var fseqChunk = new MdxFseqChunk(animSeq.Name.Name)
                {
                    Rate = animSeq.Rate
                };
                
                foreach (var frame in animSeq.Frames)
                {
                    fseqChunk.Blocks.Add(new MdxFseqFrameBlock(frameNames[frame]));
                }

                foreach (var notify in animSeq.Notifys)
                {
                    fseqChunk.Blocks.Add(new MdxFseqTriggerBlock(notify.Time, notify.Function.Name));
                }

                Entries.Add(fseqChunk);
            }            
        }
    
        /// <summary>
        /// Adds one FRMD chunk per frame except the last, which AddRfrm writes. Frame i uses
        /// vertices FrameVerts*i to FrameVerts*i+FrameVerts-1, so with 100 vertices per frame,
        /// frame 2 uses 200 to 299. All of a frame's vertices go into one group command with
        /// VertexIndex 0, with a fixed normal of (0,0,127).
        /// </summary>
        public void AddFrmd(UMesh mesh, Dictionary<int, string> frameNames)
        {
            for (int i = 0; i < mesh.AnimFrames - 1; i++)
            {
                var frmdChunk = new MdxFrmdChunk(frameNames[i]);
                frmdChunk.FrameInfo.CopyScalesAndTranslates(mesh.FrameInfo[i]);

                // The frame's single bounding box is copied into all 16 group slots.
                for (int j = 0; j < MdxConstants.MaxGroups; j++)
                {
                    frmdChunk.FrameInfo.CopyBoundingBox(mesh.BoundingBoxes[i], j);
                }

                var vertexCommand = new MdxFrmdGroupVertexCommand();

                for (int k = 0; k < mesh.FrameVerts; k++)
                {
                    var vert = mesh.Verts[mesh.FrameVerts * i + k];
                    var mdxVert = new MdxVert
                    {
                        GroupNum = vert.GroupNum,
                        X = vert.X,
                        Y = vert.Y,
                        Z = vert.Z,
                        NormalX = 0,
                        NormalY = 0,
                        NormalZ = 127,
                        MountIndex = 0
                    };

                    vertexCommand.Vertices.Add(mdxVert);
                }
                
                frmdChunk.VertexCommands.Add(vertexCommand);
                
                Entries.Add(frmdChunk);
            }
        }
    
        public void AddRfrm(UMesh mesh, Dictionary<int, string> frameNames)
        {
            // The reference frame is the last animation frame, but its box comes from the
            // mesh-wide BoundingBox rather than the per-frame list.
            var rfrmChunk = new MdxRfrmChunk(frameNames[mesh.AnimFrames - 1]);

            rfrmChunk.FrameInfo.CopyScalesAndTranslates(mesh.FrameInfo[mesh.AnimFrames - 1]);

            for (int i = 0; i < MdxConstants.MaxGroups; i++)
            {
                rfrmChunk.FrameInfo.CopyBoundingBox(mesh.BoundingBox, i);
            }

            for (int i = 0; i < mesh.FrameVerts; i++)
            {
                var vert = mesh.Verts[mesh.FrameVerts * (mesh.AnimFrames - 1) + i];
                var mdxVert = new MdxVert
                {
                    GroupNum = vert.GroupNum,
                    X = vert.X,
                    Y = vert.Y,
                    Z = vert.Z,
                    NormalX = 0,
                    NormalY = 0,
                    NormalZ = 127,
                    MountIndex = 0
                };

                rfrmChunk.Vertices.Add(mdxVert);
            }

            // Each triangle adds three texture coordinates to BaseTris and one skin byte, so
            // BaseTris.Count is always three times TriSkins.Count.
            for (int i = 0; i < mesh.Tris.Count; i++)
            {
                var tri = mesh.Tris[i];

                for (int j = 0; j < 3; j++)
                {
                    rfrmChunk.BaseTris.Add(new MdxTVert
                    {
                        S = tri.Tex[j].U,
                        T = tri.Tex[j].V
                    });
                }

                // The cast keeps only the low 8 bits of TextureIndex.
                rfrmChunk.TriSkins.Add((byte) tri.TextureIndex);
            }
            
            Entries.Add(rfrmChunk);
        }

        /// <summary>
        /// Copies each triangle's three vertex indices in mesh order. Indices above 32767 become
        /// negative shorts, and the other MdxTri fields stay zero.
        /// </summary>
        public void AddTris(UMesh mesh)
        {
            var trisChunk = new MdxTrisChunk();
        
            foreach (var tri in mesh.Tris)
            {
                trisChunk.Tris.Add(new MdxTri
                {
                    V0 = (short) tri.iVertex[0],
                    V1 = (short) tri.iVertex[1],
                    V2 = (short) tri.iVertex[2]
                });
            }
            
            Entries.Add(trisChunk);
        }

        /// <summary>
        /// Offset and length of one written chunk body, collected while writing so the directory
        /// can be written after all chunks.
        /// </summary>
        private struct ChunkWriteData
        {
            public uint Offset,
                        Length;
        } 
    }
}
