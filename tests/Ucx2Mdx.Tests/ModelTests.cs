/*
 * Runs the program on a package holding one TestMesh and reads the written .mdx back through
 * MdxFile. It checks the header, the chunk directory, how frames get their names, and the bytes of
 * the FSEQ, FRMD, RFRM and TRIS chunks. Convert is the path every test takes, from TestMesh to
 * package to program to parsed output.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Ucx2Mdx.Tests
{
    public class ModelTests
    {
        private static MdxFile Convert( TestMesh mesh )
        {
            var dir = TestPackage.Run(("Pkg.u", TestPackage.WithMesh(mesh)));
            return new MdxFile(Path.Combine(dir, "Pkg", "meshes", mesh.Name + ".mdx"));
        }

        [Fact]
        public void Main_WritesTheMeshAsMdx()
        {
            var mdx = Convert(new TestMesh
            {
                Seqs = new[]
                {
                    new TestSeq { Name = "walk", Rate = 15, Frames = new[] { 0, 1 }, Notifys = new[] { (0.5f, "Step") } },
                    new TestSeq { Name = "jump", Frames = new[] { 1, 2 } }
                },
                Mrg = new byte[] { 7, 8, 9 }
            });

            // After the 8 magic bytes come two shorts, the file length at 12, the directory offset
            // at 16 and the chunk count at 20, and the first chunk starts at 32.
            var header = mdx.At(0);
            Assert.Equal("ASCFDNXM", Encoding.ASCII.GetString(header.ReadBytes(8)));
            Assert.Equal(3, header.ReadInt16());
            Assert.Equal(5, header.ReadInt16());
            Assert.Equal(mdx.Bytes.Length, header.ReadInt32());
            var directoryOffset = header.ReadInt32();
            Assert.Equal(8, header.ReadInt32());

            Assert.Equal(new[] { "MRGD", "FSEQ", "FSEQ", "FRMD", "FRMD", "RFRM", "TRIS", "SKIN" },
                mdx.Chunks.Select(c => c.Label));
            // With the default AnimFrames of 3, frames 0 and 1 get FRMD chunks named after the
            // first sequence that uses them, walk001_000 and walk002_000. Frame 2, the last,
            // becomes the RFRM chunk rat_000.
            Assert.Equal(new[] { "MainMRGD", "walk", "jump", "walk001_000", "walk002_000", "rat_000", "MainTRIS", "MainSKIN" },
                mdx.Chunks.Select(c => c.Instance));
            // The chunks must follow one another from byte 32 with no gap, and the directory must
            // start where the last chunk ends and fill the rest of the file at 48 bytes an entry.
            var end = 32;
            foreach (var chunk in mdx.Chunks)
            {
                Assert.Equal(end, chunk.Offset);
                end += chunk.Length;
            }

            Assert.Equal(directoryOffset, end);
            Assert.Equal(directoryOffset + 48 * mdx.Chunks.Count, mdx.Bytes.Length);

            Assert.Equal(new byte[] { 7, 8, 9 }, mdx.Chunk("MainMRGD").ReadBytes(3));
            Assert.Equal(15f, mdx.Chunk("walk").ReadSingle());
            // walk has two frames and one notify, so it has three blocks, and the trigger block's
            // name is empty; jump reuses frame 1's name walk002_000, and its frame 2 is the
            // reference frame rat_000.
            Assert.Equal(new[] { "walk001_000", "walk002_000", "" }, mdx.FrameNames("walk"));
            Assert.Equal(new[] { "walk002_000", "rat_000" }, mdx.FrameNames("jump"));

            // Frame 1: scales and translates with X turned, its box, its vertices.
            var frmd = mdx.Chunk("walk002_000");
            // AddMesh writes frame 1's first triple as (2, 0, 1) and its second as (0, 1, 2); both
            // come back with X negated, hence -2 and -0. The next triple matches the lower corner
            // that WriteBox(1) writes.
            Assert.Equal(new[] { -2f, 0, 1 }, new[] { frmd.ReadSingle(), frmd.ReadSingle(), frmd.ReadSingle() });
            frmd.ReadBytes(15 * 12);
            Assert.Equal(new[] { -0f, 1, 2 }, new[] { frmd.ReadSingle(), frmd.ReadSingle(), frmd.ReadSingle() });
            frmd.ReadBytes(15 * 12);
            Assert.Equal(new[] { -1f, -1, -1 }, new[] { frmd.ReadSingle(), frmd.ReadSingle(), frmd.ReadSingle() });
            frmd.ReadBytes(31 * 12 + 4);
            Assert.Equal(0x2000, frmd.ReadInt16());
            Assert.Equal(2, frmd.ReadInt16());
            // Each of the 2 vertices takes 8 bytes, and bytes 1 to 3 are TestMesh.Vert(1, k)'s X,
            // Y and Z; Vert(1, 0) is 10, 1, 101 and Vert(1, 1) is 11, 2, 101.
            Assert.Equal(new byte[] { 0, 10, 1, 101, 0, 0, 127, 0, 1, 11, 2, 101, 0, 0, 127, 0 }, frmd.ReadBytes(16));
            Assert.Equal(0, frmd.ReadInt16());

            // The reference frame: the last frame's vertices, the mesh's box, each triangle's UVs and skin.
            var rfrm = mdx.Chunk("rat_000");
            Assert.Equal(-3f, rfrm.ReadSingle());
            rfrm.ReadBytes(16 * 12 * 2 - 4);
            Assert.Equal(2f, rfrm.ReadSingle());
            rfrm.ReadBytes(16 * 12 * 2 - 4);
            Assert.Equal(2, rfrm.ReadInt32());
            Assert.Equal(2, rfrm.ReadInt32());
            // These are frame 2's vertices, Vert(2, 0) = 20, 1, 102 and Vert(2, 1) = 21, 2, 102,
            // because frame 2 is the last of 3.
            Assert.Equal(new byte[] { 0, 20, 1, 102, 0, 0, 127, 0, 1, 21, 2, 102, 0, 0, 127, 0 }, rfrm.ReadBytes(16));
            // Each triangle's six UV bytes are widened to shorts; AddMesh writes 1 to 5 and then 6
            // + i, so triangle 1 ends in 7. The two bytes after them match the int i that each
            // triangle ends with.
            Assert.Equal(new short[] { 1, 2, 3, 4, 5, 6, 1, 2, 3, 4, 5, 7 },
                Enumerable.Range(0, 12).Select(i => rfrm.ReadInt16()));
            Assert.Equal(new byte[] { 0, 1 }, rfrm.ReadBytes(2));

            var tris = mdx.Chunk("MainTRIS");
            Assert.Equal(2, tris.ReadInt32());
            // AddMesh gives triangle i the vertices i, i + 1 and 0, and 10 more bytes follow each
            // triple before the next one.
            Assert.Equal(new short[] { 0, 1, 0 }, new[] { tris.ReadInt16(), tris.ReadInt16(), tris.ReadInt16() });
            tris.ReadBytes(10);
            Assert.Equal(new short[] { 1, 2, 0 }, new[] { tris.ReadInt16(), tris.ReadInt16(), tris.ReadInt16() });
        }

        [Theory]
        [InlineData("duke", "duke004_000")]
        [InlineData("rat", "idle6001_000")]
        public void FrameNames_PassOverAllAndDukesFirstIdle6_AndNameTheRestByTheMesh( string meshName, string frame3 )
        {
            var mdx = Convert(new TestMesh
            {
                Name = meshName,
                AnimFrames = 5,
                Seqs = new[]
                {
                    new TestSeq { Name = "all", Frames = new[] { 0, 1, 2, 3, 4 } },
                    new TestSeq { Name = "idle6", Frames = new[] { 3 } },
                    new TestSeq { Name = "walk", Frames = new[] { 1, 2 } },
                    new TestSeq { Name = "idle6", Frames = new[] { 0 } }
                }
            });

            // For duke the first idle6 sequence is passed over as well, so frame 3, used only by
            // all, is named from the mesh and its number plus one, duke004_000; for rat that idle6
            // names frame 3 idle6001_000. FRMD chunks follow frame order, and frame 4, the last,
            // is the RFRM chunk in both cases.
            Assert.Equal(new[] { "idle6001_000", "walk001_000", "walk002_000", frame3 }, mdx.Instances("FRMD"));
            Assert.Equal(new[] { meshName + "_000" }, mdx.Instances("RFRM"));
            Assert.Equal(new[] { "idle6001_000", "walk001_000", "walk002_000", frame3, meshName + "_000" },
                mdx.FrameNames("all"));
        }

        [Fact]
        public void Mrgd_IsLeftOutForAMeshWithoutMrgData()
        {
            var mdx = Convert(new TestMesh { Seqs = new[] { new TestSeq { Name = "walk", Frames = new[] { 0 } } } });

            // With the default empty Mrg array no MRGD chunk is written, and the rest keep their
            // order.
            Assert.Equal(new[] { "FSEQ", "FRMD", "FRMD", "RFRM", "TRIS", "SKIN" }, mdx.Chunks.Select(c => c.Label));
        }

        [Fact]
        public void FseqTriggers_HoldTheirTimeAndTheOffsetOfTheirFunctionAfterTheBlockTable()
        {
            var mdx = Convert(new TestMesh
            {
                Seqs = new[]
                {
                    new TestSeq { Name = "walk", Frames = new[] { 0, 1 }, Notifys = new[] { (0.25f, "Step"), (0.75f, "Land") } }
                }
            });

            var fseq = mdx.Chunk("walk");
            // Skips the rate and the count (8 bytes), the two frame blocks (40 bytes each) and the
            // 32-byte name area of the first trigger block.
            fseq.ReadBytes(8 + 2 * 40 + 32);
            Assert.Equal(0.25f, fseq.ReadSingle());
            // The block table ends at 8 + 4 × 40 = 168, where "Step\0" starts; "Land\0" starts 5
            // bytes later at 173, and the chunk ends at 168 + 10 = 178.
            Assert.Equal(168, fseq.ReadInt32());
            fseq.ReadBytes(32);
            Assert.Equal(0.75f, fseq.ReadSingle());
            Assert.Equal(173, fseq.ReadInt32());
            Assert.Equal("Step\0Land\0", Encoding.ASCII.GetString(fseq.ReadBytes(10)));
            Assert.Equal(178, mdx.Chunks.Single(c => c.Instance == "walk").Length);
        }
    }
}
