/*
 * Base for every output chunk: each carries the label, version and instance name that AscfFile
 * writes into its directory, and writes its own body through Serialize.
 */
using System.IO;

namespace Ucx2Mdx
{
    public abstract class AscfChunk
    {
        public abstract void Serialize(BinaryWriter bw);
    
        public uint ChunkLabel { get; }
        public byte ChunkVersion { get; }

        public string ChunkInstance { get; set; }
    
        protected AscfChunk( uint label, byte version, string instance )
        {
            ChunkLabel = label;
            ChunkVersion = version;
            ChunkInstance = instance;
        }
    }
}
