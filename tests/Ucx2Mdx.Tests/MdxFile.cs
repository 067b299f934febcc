/*
 * Loads a whole output file into memory and parses its chunk directory into one tuple per chunk;
 * the entry count is the int at byte 20 and the directory's offset is the int at byte 16. At,
 * Chunk and FrameNames then hand tests fresh readers that start at a byte offset or at a chunk's
 * first byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ucx2Mdx.Tests
{
    // Reads back what the program wrote: an ASCF file and its chunk directory.
    public class MdxFile
    {
        public readonly byte[] Bytes;
        public readonly List<(string Label, int Offset, int Length, byte Version, string Instance)> Chunks =
            new List<(string, int, int, byte, string)>();

        public MdxFile( string path )
        {
            Bytes = File.ReadAllBytes(path);
            var r = At(20);
            var count = r.ReadInt32();
            r = At(BitConverter.ToInt32(Bytes, 16));
            for (int i = 0; i < count; i++)
            {
                var label = Encoding.ASCII.GetString(r.ReadBytes(4));
                var offset = r.ReadInt32();
                var length = r.ReadInt32();
                var version = r.ReadByte();
                // The three pad bytes make each entry 48 bytes: label 4, offset 4, length 4,
                // version 1, pad 3 and instance name 32.
                r.ReadBytes(3);
                Chunks.Add((label, offset, length, version, String(r.ReadBytes(32))));
            }
        }

        public BinaryReader At( int offset )
        {
            // The reader runs to the file's end, so reading past a chunk goes on into the next
            // one.
            return new BinaryReader(new MemoryStream(Bytes, offset, Bytes.Length - offset));
        }

        public BinaryReader Chunk( string instance )
        {
            // Single throws unless exactly one chunk has this instance name.
            return At(Chunks.Single(c => c.Instance == instance).Offset);
        }

        public IEnumerable<string> Instances( string label )
        {
            return Chunks.Where(c => c.Label == label).Select(c => c.Instance);
        }

        // The names of an FSEQ chunk's blocks, empty for a trigger block.
        public List<string> FrameNames( string sequence )
        {
            var r = Chunk(sequence);
            r.ReadSingle();
            var count = r.ReadInt32();
            // The rate float and the block count come first, then 40 bytes a block, of which the
            // name fills the first 32.
            return Enumerable.Range(0, count).Select(i => String(r.ReadBytes(40).Take(32).ToArray())).ToList();
        }

        public static string String( byte[] bytes )
        {
            return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
        }
    }
}
