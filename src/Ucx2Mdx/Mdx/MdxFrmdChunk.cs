/*
 * Writes an FRMD chunk for one frame: its frame info, an int offset, vertex commands ended by a
 * zero short, then triangle commands ended by a zero short.
 */
using System.Collections.Generic;
using System.IO;

namespace Ucx2Mdx
{
    public class MdxFrmdChunk : AscfChunk
    {
        public MdxFrameInfo FrameInfo { get; set; }
        public List<MdxFrmdVertexCommand> VertexCommands { get; }
        public List<MdxFrmdTriangleCommand> TriangleCommands { get; }
    
        public MdxFrmdChunk( string name ) : base(MdxConstants.FrmdLabel, 1, name)
        {
            FrameInfo = new MdxFrameInfo();
            VertexCommands = new List<MdxFrmdVertexCommand>();
            TriangleCommands = new List<MdxFrmdTriangleCommand>();
        }
        
        public override void Serialize(BinaryWriter bw)
        {
            FrameInfo.Serialize(bw);

            // Reserves an int that is later set to the stream position where the triangle commands
            // start.
            var nextItemPtr = bw.BaseStream.Position;
            bw.Write(0);
        
            foreach (var command in VertexCommands)
            {
                command.Serialize(bw);
            }

            // A zero short ends the vertex command list, and another ends the triangle list.
            bw.Write((short) 0);

            var nextItemValue = (uint) bw.BaseStream.Position;
        
            foreach (var command in TriangleCommands)
            {
                command.Serialize(bw);
            }

            bw.Write((short) 0);

            var streamPos = bw.BaseStream.Position;
        
            bw.BaseStream.Position = nextItemPtr;
            bw.Write(nextItemValue);

            // Returns to the chunk end so AscfFile measures the right length and the next chunk
            // follows this one.
            bw.BaseStream.Position = streamPos;
        }
    }
}
