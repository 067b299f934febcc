/*
 * SKIN chunk named MainSKIN: a skin count followed by each 76-byte record; Main adds a single
 * entry for skin1.
 */
using System.Collections.Generic;
using System.IO;

namespace Ucx2Mdx
{
    public class MdxSkinChunk : AscfChunk
    {
        public List<MdxSkin> Skins { get; }

        public MdxSkinChunk() : base(MdxConstants.SkinLabel, 1, "MainSKIN")
        {
            Skins = new List<MdxSkin>();
        }
    
        public override void Serialize(BinaryWriter bw)
        {
            bw.Write(Skins.Count);

            foreach (var skin in Skins)
            {
                skin.Serialize(bw);
            }
        }
    }
}
