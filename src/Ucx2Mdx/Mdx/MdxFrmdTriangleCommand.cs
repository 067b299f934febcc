/*
 * Base for commands MdxFrmdChunk writes after its vertex-command terminator.
 */
using System.IO;

namespace Ucx2Mdx
{
    public abstract class MdxFrmdTriangleCommand
    {
       public abstract void Serialize( BinaryWriter bw );
    }
}
