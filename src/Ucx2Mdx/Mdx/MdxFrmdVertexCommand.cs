/*
 * Base for commands MdxFrmdChunk writes between its offset field and the first zero short.
 */
using System.IO;

namespace Ucx2Mdx
{
    public abstract class MdxFrmdVertexCommand
    {
       public abstract void Serialize( BinaryWriter bw );
    }
}
