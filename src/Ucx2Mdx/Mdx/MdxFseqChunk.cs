/*
 * Writes the FSEQ chunk for one sequence: rate, block count, a 40-byte item per block, then the
 * trigger function names as zero-terminated ASCII strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ucx2Mdx
{
    public class MdxFseqChunk : AscfChunk
    {
        public float Rate { get; set; }
        public List<MdxFseqBlock> Blocks { get; }
    
        public MdxFseqChunk(string name) : base(MdxConstants.FseqLabel, 3, name)
        {
            Blocks = new List<MdxFseqBlock>();
        }

        public override void Serialize(BinaryWriter bw)
        {
            bw.Write(Rate);
            bw.Write(Blocks.Count);

            // The string area begins right after the items, measured from the chunk body's start:
            // 3 blocks give 8 + 3×40 = 128.
            var commandsOffset = MdxConstants.FseqHeaderSize + MdxConstants.FseqItemSize * Blocks.Count;
            using (var ms = new MemoryStream())
            {
                foreach (var block in Blocks)
                {
                    // A trigger item has an empty name, the trigger time and the offset of its
                    // name. The offset is taken before the name is appended, so it points at that
                    // name's first byte.
                    if (block is MdxFseqTriggerBlock trigBlock)
                    {
                        bw.WriteFixedString("", 32);
                        bw.Write(trigBlock.TriggerTimeFrac);
                        bw.Write(commandsOffset + (int) ms.Position);
                        var functionData = Encoding.ASCII.GetBytes(trigBlock.TriggerFunction);
                        ms.Write(functionData, 0, functionData.Length);
                        ms.WriteByte(0);
                    }

                    // A frame item has the frame name and two zero ints.
                    if (block is MdxFseqFrameBlock frmBlock)
                    {
                        bw.WriteFixedString(frmBlock.Name, 32);
                        bw.Write(0);
                        bw.Write(0);
                    }
                }

                // The collected names are written last, right where commandsOffset pointed.
                bw.Write(ms.ToArray());
            }
        }
    }
}
