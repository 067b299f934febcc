/*
 * Builds Unreal package files for the tests and runs the program on them. AddMesh, AddPalette and
 * AddTexture each render one export's body to bytes at once through Add, and WriteName interns
 * every name into _Names the first time it is used. Save then lays out a 36-byte header, the
 * bodies, one import per distinct class, the export table and last the name table, and goes back
 * to fill in the header. Run saves each package into a fresh temporary folder, makes that the
 * current folder and calls Program.Main with the full paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Program.Main writes into the current folder, which the tests change.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ucx2Mdx.Tests
{
    /// <summary>
    /// Rate defaults to 10 and Notifys to none, while Name and Frames must be set, since AddMesh
    /// reads both.
    /// </summary>
    public class TestSeq
    {
        public string Name;
        public float Rate = 10;
        public int[] Frames;
        public (float Time, string Function)[] Notifys = new (float, string)[0];
    }

    /// <summary>
    /// The defaults give a mesh named rat with 2 vertices a frame and 3 frames, no sequences and no
    /// MRG bytes.
    /// </summary>
    public class TestMesh
    {
        public string Name = "rat";
        public int FrameVerts = 2;
        public int AnimFrames = 3;
        public TestSeq[] Seqs = new TestSeq[0];
        public byte[] Mrg = new byte[0];

        // Vertex k of frame f, as X, Y, Z, GroupNum.
        public static byte[] Vert(int f, int k)
        {
            // Vert(1, 0) is 10, 1, 101, 0 and Vert(2, 1) is 21, 2, 102, 1; the byte casts wrap
            // once 10 * f + k passes 255.
            return new[] { (byte) (10 * f + k), (byte) (k + 1), (byte) (100 + f), (byte) (k % 2) };
        }
    }

    // Writes an Unreal (engine 1) package as ../shared/ue1-package.md describes.
    public class TestPackage
    {
        private readonly List<string> _Names = new List<string>();
        private readonly List<(string Class, string Name, byte[] Data)> _Exports = new List<(string, string, byte[])>();

        public void AddMesh( TestMesh mesh )
        {
            // Past the single None that ends the tagged properties, nothing is tagged, so each
            // field is known only by its place: a box, four floats, the vertices, the triangles,
            // the sequences, further boxes and floats, the texture names, per-frame boxes and
            // floats, the counts and the per-frame triples.
            Add("Mesh", mesh.Name, bw =>
            {
                WriteName(bw, "None");
                WriteBox(bw, -1);
                WriteFloats(bw, 0, 0, 0, 1);
                // The vertices are frame-major: item i is vertex i % FrameVerts of frame i /
                // FrameVerts, so with 2 vertices a frame item 3 is Vert(1, 1).
                WriteArray(bw, Enumerable.Range(0, mesh.AnimFrames * mesh.FrameVerts),
                    i => bw.Write(TestMesh.Vert(i / mesh.FrameVerts, i % mesh.FrameVerts)));
                // Triangle i joins vertices i, i + 1 and 0 and has the six bytes 1 to 5 and 6 + i,
                // followed by a zero uint and the int i; ModelTests reads these back in TRIS and
                // RFRM.
                WriteArray(bw, new[] { 0, 1 }, i =>
                {
                    bw.Write((ushort) i);
                    bw.Write((ushort) (i + 1));
                    bw.Write((ushort) 0);
                    bw.Write(new byte[] { 1, 2, 3, 4, 5, (byte) (6 + i) });
                    bw.Write(0u);
                    bw.Write(i);
                });
                WriteArray(bw, new int[0], i => { });
                WriteArray(bw, mesh.Seqs, seq =>
                {
                    // Each sequence is its name, the name None, a zero int, its frame count, its
                    // notifys as a time and a function name each, its rate, and its frame list as
                    // ints.
                    WriteName(bw, seq.Name);
                    WriteName(bw, "None");
                    bw.Write(0);
                    bw.Write(seq.Frames.Length);
                    WriteArray(bw, seq.Notifys, notify =>
                    {
                        bw.Write(notify.Time);
                        WriteName(bw, notify.Function);
                    });
                    bw.Write(seq.Rate);
                    WriteArray(bw, seq.Frames, bw.Write);
                });
                WriteArray(bw, new int[0], i => { });
                WriteBox(bw, -2);
                WriteFloats(bw, 0, 0, 0, 2);
                WriteArray(bw, new int[0], i => { });
                // The single texture name, Skin, matches the texture that WithMesh adds.
                WriteArray(bw, new[] { "Skin" }, name => WriteName(bw, name));
                WriteArray(bw, Enumerable.Range(0, mesh.AnimFrames), f => WriteBox(bw, f));
                WriteArray(bw, Enumerable.Range(0, mesh.AnimFrames), f => WriteFloats(bw, 0, 0, 0, f));
                bw.Write(mesh.FrameVerts);
                bw.Write(mesh.AnimFrames);
                bw.Write(new byte[8 + 12 + 12 + 12 + 12]);
                WriteArray(bw, Enumerable.Range(0, mesh.AnimFrames), f =>
                {
                    // Frame f gets 16 triples (f + 1, g, 1) and then 16 triples (g, f, 2); for
                    // frame 1 the first of each group is (2, 0, 1) and (0, 1, 2), which ModelTests
                    // expects back with X negated.
                    for (int g = 0; g < 16; g++)
                    {
                        WriteFloats(bw, f + 1, g, 1);
                    }

                    for (int g = 0; g < 16; g++)
                    {
                        WriteFloats(bw, g, f, 2);
                    }
                });
                // The default empty Mrg writes a count of zero, the case in which no MRGD chunk is
                // expected.
                WriteArray(bw, mesh.Mrg, bw.Write);
                WriteArray(bw, new short[] { 7 }, bw.Write);
                bw.Write(0);
            });
        }

        // A palette entry's four bytes in the file are r, g, b, a.
        public void AddPalette( string name, Func<int, byte[]> rgba )
        {
            // The array from rgba is written as it is, so it must hold exactly four bytes or every
            // later entry shifts.
            Add("Palette", name, bw =>
            {
                WriteName(bw, "None");
                WriteArray(bw, Enumerable.Range(0, 256), i => bw.Write(rgba(i)));
            });
        }

        public void AddTexture( string name, int width, int height, Func<int, byte> pixel )
        {
            Add("Texture", name, bw =>
            {
                // Each tag is a name and then an info byte whose low 4 bits are the type and bits
                // 4 to 6 the size code, as UObject.Deserialize reads it. 0x22 is type 2 with code
                // 2, so 4 bytes follow: the width.
                WriteName(bw, "USize");
                bw.Write((byte) 0x22);
                bw.Write(width);
                WriteName(bw, "bMasked");
                // 0x83 is type 3, a bool whose value is bit 7, so no data bytes follow.
                bw.Write((byte) 0x83);
                WriteName(bw, "MipZero");
                // 0x2A is type 10, a struct, so its struct name Color comes next, followed by the
                // 4 bytes that code 2 gives.
                bw.Write((byte) 0x2A);
                WriteName(bw, "Color");
                bw.Write(0x01020304);
                WriteName(bw, "Comment");
                // 0xDD is type 13 with code 5, so the size is the next byte, 3. Bit 7 is set, so
                // an array index follows: 0x80 has bit 6 clear, so one more byte (0x01) is passed
                // before the 3 bytes "hi\0".
                bw.Write((byte) 0xDD);
                bw.Write((byte) 3);
                bw.Write(new byte[] { 0x80, 0x01 });
                bw.Write(Encoding.ASCII.GetBytes("hi\0"));
                WriteName(bw, "None");
                // One mip: a zero int, which is read because the version written is 69, not below
                // 63; then the width × height palette indices, the width, the height and a zero
                // short for the two bit bytes.
                WriteArray(bw, new[] { 0 }, mip =>
                {
                    bw.Write(0);
                    WriteArray(bw, Enumerable.Range(0, width * height), i => bw.Write(pixel(i)));
                    bw.Write(width);
                    bw.Write(height);
                    bw.Write((short) 0);
                });
            });
        }

        // A package with the given mesh, a palette whose entry i is (i, 255 - i, i / 2), and a texture 4 high
        // whose pixel i is palette index 3 * i.
        public static TestPackage WithMesh( TestMesh mesh, int textureWidth = 8 )
        {
            var package = new TestPackage();
            package.AddMesh(mesh);
            package.AddPalette("Palette", i => new[] { (byte) i, (byte) (255 - i), (byte) (i / 2), (byte) 0 });
            package.AddTexture("Skin", textureWidth, 4, i => (byte) (i * 3));
            return package;
        }

        // Writes each package into a new folder and runs the program there on them, as a user would.
        public static string Run( params (string FileName, TestPackage Package)[] packages )
        {
            // Each call gets its own random folder under the temp path, which stays on disk and
            // stays the current folder afterwards.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            foreach (var (fileName, package) in packages)
            {
                package.Save(fileName);
            }

            // Program.Main gets absolute paths, and the tests find its output under the folder, in
            // a subfolder named after the package file without its extension, then meshes.
            Program.Main(packages.Select(p => Path.Combine(dir, p.FileName)).ToArray());
            return dir;
        }

        private void Save( string path )
        {
            // There is one import per class, in first-seen order. Export i refers to its class as
            // -1 - k, which UnrealPackage resolves back through _ImportNames[k]; in WithMesh,
            // Mesh, Palette and Texture become -1, -2 and -3.
            var classes = _Exports.Select(e => e.Class).Distinct().ToList();
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                // 36 bytes keep room for the header: signature 4, version 2, licensee version 2,
                // flags 4, and six ints of counts and offsets.
                bw.Write(new byte[36]);
                var offsets = new List<int>();
                foreach (var export in _Exports)
                {
                    offsets.Add((int) bw.BaseStream.Position);
                    bw.Write(export.Data);
                }

                var importOffset = (int) bw.BaseStream.Position;
                foreach (var className in classes)
                {
                    // An import is the class package, the class name, a zero outer and the object
                    // name, and only the object name is kept on reading.
                    WriteName(bw, "Core");
                    WriteName(bw, "Class");
                    bw.Write(0);
                    WriteName(bw, className);
                }

                var exportOffset = (int) bw.BaseStream.Position;
                for (int i = 0; i < _Exports.Count; i++)
                {
                    WriteIndex(bw, -1 - classes.IndexOf(_Exports[i].Class));
                    WriteIndex(bw, 0);
                    bw.Write(0);
                    WriteName(bw, _Exports[i].Name);
                    bw.Write(0);
                    // The body size comes before the offset, and the offset is read only when the
                    // size is above zero; every body here is, since each holds at least one name
                    // index.
                    WriteIndex(bw, _Exports[i].Data.Length);
                    WriteIndex(bw, offsets[i]);
                }

                // The name table comes last because Save itself interns names (Core, Class, the
                // class names and the export names) while writing the imports and exports; written
                // any earlier, it would miss them.
                var nameOffset = (int) bw.BaseStream.Position;
                foreach (var name in _Names)
                {
                    // The length counts the zero byte, and it is read only for version 64 and up;
                    // 69 is written.
                    WriteIndex(bw, name.Length + 1);
                    bw.Write(Encoding.ASCII.GetBytes(name + "\0"));
                    bw.Write(0);
                }

                bw.BaseStream.Position = 0;
                // With all offsets known, the header is filled in the order UnrealPackage's
                // constructor reads it: signature, version 69, licensee version, flags, then the
                // name, export and import counts, each followed by its offset.
                bw.Write(0x9E2A83C1);
                bw.Write((ushort) 69);
                bw.Write((ushort) 0);
                bw.Write(0);
                foreach (var value in new[] { _Names.Count, nameOffset, _Exports.Count, exportOffset, classes.Count, importOffset })
                {
                    bw.Write(value);
                }
            }
        }

        private void Add( string className, string name, Action<BinaryWriter> writeData )
        {
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                // Flush pushes any buffered bytes into the MemoryStream before ToArray copies
                // them.
                writeData(bw);
                bw.Flush();
                _Exports.Add((className, name, ms.ToArray()));
            }
        }

        private void WriteName( BinaryWriter bw, string name )
        {
            // Names get indices in order of first use, and a repeated name reuses its index.
            if (!_Names.Contains(name))
            {
                _Names.Add(name);
            }

            WriteIndex(bw, _Names.IndexOf(name));
        }

        private static void WriteIndex( BinaryWriter bw, int value )
        {
            // The sign goes in bit 7 of the first byte, bit 6 says more bytes follow, and bits 0
            // to 5 hold the low 6 bits of the magnitude; each further byte carries 7 bits, with
            // bit 7 for more. 100 becomes 0x64, 0x01, which ReadIndex rebuilds as 36 | 1 << 6.
            // int.MinValue makes Math.Abs throw.
            var magnitude = Math.Abs(value);
            bw.Write((byte) ((value < 0 ? 0x80 : 0) | (magnitude >= 0x40 ? 0x40 : 0) | (magnitude & 0x3F)));
            for (magnitude >>= 6; magnitude > 0; magnitude >>= 7)
            {
                bw.Write((byte) ((magnitude >= 0x80 ? 0x80 : 0) | (magnitude & 0x7F)));
            }
        }

        private static void WriteArray<T>( BinaryWriter bw, IEnumerable<T> items, Action<T> writeItem )
        {
            // The items are listed once, so the count written and the items written agree even for
            // a lazy sequence.
            var list = items.ToList();
            WriteIndex(bw, list.Count);
            list.ForEach(writeItem);
        }

        private static void WriteFloats( BinaryWriter bw, params float[] values )
        {
            foreach (var value in values)
            {
                bw.Write(value);
            }
        }

        // A bounding box from (-n, -n, -n) to (n, n, n), valid.
        private static void WriteBox( BinaryWriter bw, int n )
        {
            // The trailing byte 1 marks the box as valid.
            WriteFloats(bw, -n, -n, -n, n, n, n);
            bw.Write((byte) 1);
        }
    }
}
