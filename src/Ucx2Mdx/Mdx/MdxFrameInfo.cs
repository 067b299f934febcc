/*
 * Holds per-group scale, translation and bounding-box data for one frame, filled from a
 * UMeshFrameInfo and a UBox and written at the start of FRMD and RFRM bodies. Arrays are indexed
 * [axis, group] with axes 0 to 2 for X, Y and Z; BBox has a last index of 0 for min and 1 for max.
 */
using System.IO;

namespace Ucx2Mdx
{
    public class MdxFrameInfo
    {
        public readonly float[,] Scales = new float[3, MdxConstants.MaxGroups];
        public readonly float[,] Translates = new float[3, MdxConstants.MaxGroups];
        public readonly float[,,] BBox = new float[3, MdxConstants.MaxGroups, 2];
    
        public void CopyScalesAndTranslates( UMeshFrameInfo info )
        {
            for (int i = 0; i < MdxConstants.MaxGroups; i++)
            {
                // X scale and translation are negated, and Y and Z are copied: a source X scale of
                // 0.5 becomes -0.5.
                Scales[0, i] = -info.Scales[i].X;
                Scales[1, i] = info.Scales[i].Y;
                Scales[2, i] = info.Scales[i].Z;

                Translates[0, i] = -info.Translates[i].X;
                Translates[1, i] = info.Translates[i].Y;
                Translates[2, i] = info.Translates[i].Z;
            }
        }

        public void CopyBoundingBox( UBox box, int group )
        {
            BBox[0, group, 0] = box.Min.X;
            BBox[1, group, 0] = box.Min.Y;
            BBox[2, group, 0] = box.Min.Z;
            BBox[0, group, 1] = box.Max.X;
            BBox[1, group, 1] = box.Max.Y;
            BBox[2, group, 1] = box.Max.Z;
        }
    
        /// <summary>
        /// Writes 16 scale triples, 16 translate triples, then 16 min triples and 16 max triples,
        /// 768 bytes in all.
        /// </summary>
        public void Serialize( BinaryWriter bw )
        {
            for (int i = 0; i < MdxConstants.MaxGroups; i++)
            {
                bw.Write(Scales[0, i]);
                bw.Write(Scales[1, i]);
                bw.Write(Scales[2, i]);
            }
            
            for (int i = 0; i < MdxConstants.MaxGroups; i++)
            {
                bw.Write(Translates[0, i]);
                bw.Write(Translates[1, i]);
                bw.Write(Translates[2, i]);
            }

            // The outer loop is min/max, so all 16 minimums are written before all 16 maximums.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < MdxConstants.MaxGroups; j++)
                {
                    bw.Write(BBox[0, j, i]);
                    bw.Write(BBox[1, j, i]);
                    bw.Write(BBox[2, j, i]);
                }
            }
        }
    }
}
