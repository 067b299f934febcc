/*
 * Extends UObject by reading a bounding box and a bounding sphere right after the base object
 * data; UMesh reads on from there.
 */
using UELib.Core;

namespace Ucx2Mdx
{
    public class UPrimitive : UObject
    {
        public UBox BoundingBox;
        public USphere BoundingSphere;

        protected override void Deserialize()
        {
            base.Deserialize();

            BoundingBox.Deserialize(_Buffer);
            BoundingSphere.Deserialize(_Buffer);
        }
    }
}
