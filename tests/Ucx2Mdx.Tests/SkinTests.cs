/*
 * Checks the skin the program writes from a package's textures: a 24-bit BMP made by looking up
 * each pixel byte in the palette, and the SKIN chunk that names it. The second test converts two
 * packages in one run to see that each gets its own output folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Ucx2Mdx.Tests
{
    public class SkinTests
    {
        [Fact]
        public void Main_WritesTheFirstTextureThroughThePaletteAs24BitBmp()
        {
            var package = TestPackage.WithMesh(new TestMesh());
            package.AddTexture("Second", 4, 4, i => 200);

            var dir = TestPackage.Run(("Pkg.u", package));

            var path = Path.Combine(dir, "Pkg", "meshes", "skin1.bmp");
            // Byte 28 of a BMP file is the bits-per-pixel field of its info header.
            Assert.Equal(24, BitConverter.ToInt16(File.ReadAllBytes(path), 28));
            using (var bmp = new Bitmap(path))
            {
                Assert.Equal(new Size(8, 4), bmp.Size);
                Assert.Equal(PixelFormat.Format24bppRgb, bmp.PixelFormat);
                for (int i = 0; i < 32; i++)
                {
                    var index = 3 * i;
                    // Pixel i holds palette index 3 * i, and palette entry n is (n, 255 - n, n /
                    // 2), so pixel 9, at (1, 1), must be (27, 228, 13).
                    Assert.Equal(Color.FromArgb(index, 255 - index, index / 2).ToArgb(), bmp.GetPixel(i % 8, i / 8).ToArgb());
                }
            }

            var skin = new MdxFile(Path.Combine(dir, "Pkg", "meshes", "rat.mdx")).Chunk("MainSKIN");
            Assert.Equal(1, skin.ReadInt32());
            // The SKIN chunk holds a count of 1, the width 8 and the height 4, then an int this
            // test leaves unchecked, then the BMP's name without its extension in 64 bytes.
            Assert.Equal(8, skin.ReadInt32());
            Assert.Equal(4, skin.ReadInt32());
            skin.ReadInt32();
            Assert.Equal("skin1", MdxFile.String(skin.ReadBytes(64)));
        }

        [Fact]
        public void SeveralPackages_EachGetsItsOwnModelAndSkin()
        {
            var dir = TestPackage.Run(
                ("A.u", TestPackage.WithMesh(new TestMesh { Name = "alpha" })),
                ("B.u", TestPackage.WithMesh(new TestMesh { Name = "beta" }, 16)));

            Assert.Equal(new[] { "alpha.mdx", "skin1.bmp" }, Files(dir, "A"));
            Assert.Equal(new[] { "beta.mdx", "skin1.bmp" }, Files(dir, "B"));
            using (var a = new Bitmap(Path.Combine(dir, "A", "meshes", "skin1.bmp")))
            using (var b = new Bitmap(Path.Combine(dir, "B", "meshes", "skin1.bmp")))
            {
                Assert.Equal(8, a.Width);
                // The widths 8 and 16 show that each BMP came from its own package's texture.
                Assert.Equal(16, b.Width);
            }
        }

        private static string[] Files( string dir, string package )
        {
            var files = Array.ConvertAll(Directory.GetFiles(Path.Combine(dir, package, "meshes")), Path.GetFileName);
            // An ordinal sort makes the comparison independent of the order GetFiles returns.
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }
    }
}
