/*
 * Empty base for FSEQ entries; MdxFseqChunk tells frame and trigger blocks apart by their type.
 */
namespace Ucx2Mdx
{
    public abstract class MdxFseqBlock
    {
    }
}
