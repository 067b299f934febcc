/*
 * FSEQ entry naming one frame; the name goes into a 32-byte field, so it must fit in 32 ASCII
 * characters.
 */
namespace Ucx2Mdx
{
    public class MdxFseqFrameBlock : MdxFseqBlock
    {
        public string Name { get; set; }

        public MdxFseqFrameBlock( string name )
        {
            Name = name;
        }
    }
}
