/*
 * FSEQ entry for one notify: the notify time and a function name, which MdxFseqChunk stores as a
 * string after its item table.
 */
namespace Ucx2Mdx
{
    public class MdxFseqTriggerBlock : MdxFseqBlock
    {
        public float TriggerTimeFrac { get; set; }
        public string TriggerFunction { get; set; }

        public MdxFseqTriggerBlock(float triggerTimeFrac, string triggerFunction)
        {
            TriggerTimeFrac = triggerTimeFrac;
            TriggerFunction = triggerFunction;
        }
    }
}
