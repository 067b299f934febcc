/*
 * Holds the magics and chunk labels written by AscfFile and the chunks, plus layout sizes: the
 * FSEQ header and item size, the group count of frame-info arrays and the skin file-name field
 * length.
 */
namespace Ucx2Mdx
{
    public static class MdxConstants
    {
        public const int AscfHeader = 1178817345;
        public const int DnxmHeader = 1297632836;

        public const uint FrmdLabel = 1145918022;
        public const uint FseqLabel = 1363497798;
        public const uint MrgdLabel = 1145524813;
        public const uint RfrmLabel = 1297237586;
        public const uint SkinLabel = 1313426259;
        public const uint TrisLabel = 1397314132;

        /// <summary>
        /// 8 is the FSEQ rate float plus block-count int, and 40 is each item's 32-byte name plus
        /// two 4-byte fields.
        /// </summary>
        public const int FseqHeaderSize = 8;
        public const int FseqItemSize = 40;

        public const int MaxGroups = 16;
        public const int MaxTexFileNameLength = 64;
    }
}
