/*
 * Converts each package named on the command line into a mesh file and a skin bitmap. For every
 * package it registers UMesh as the class for "Mesh" objects and takes the first mesh, palette and
 * texture it finds. It builds the frame-name map once and passes the same map to the FSEQ, FRMD
 * and RFRM builders, so those chunks name each frame with the same string. The chunks are written
 * in the order they are added, into <package name>/meshes/<mesh name>.mdx. The texture's first
 * mip, expanded through the palette, is saved beside it as skin1.bmp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using UELib;
using UELib.Core;
using UELib.Core.Types;
using UELib.Engine;

namespace Ucx2Mdx
{
    internal class Program
    {
        public static void Main(string[] args)
        {
            foreach (var packageName in args)
            {
                // Each package is disposed at the end of its own iteration, so packages are
                // converted one after another and share no state.
                using (var package = UnrealLoader.LoadPackage(packageName, FileAccess.Read))
                {
                    package.AddClassType("Mesh", typeof(UMesh));
                    package.InitializePackage();
                
                    // Each lookup returns the first object of that type in package order,
                    // deserialized on demand; a package holding several meshes or textures yields
                    // only the first of each.
                    var mesh = LoadFirstObject<UMesh>(package);
                    var palette = LoadFirstObject<UPalette>(package);
                    var texture = LoadFirstObject<UTexture>(package);
                
                    // The output folder is relative to the working directory and named after the
                    // package file without its extension: "maps/foo.u" gives "foo/meshes".
                    // CreateDirectory does nothing if the folder already exists.
                    var meshDir = Path.Combine(Path.GetFileNameWithoutExtension(packageName), "meshes");
                    Directory.CreateDirectory(meshDir);

                    // Only mip 0 is used, giving an 8-bit indexed bitmap whose size is also
                    // recorded in the skin chunk below.
                    using (var bmp = CreateBitmap(texture.Mips[0], palette))
                    {
                        var frameNames = GenerateFrameNames(mesh);

                        // Chunks reach the file in the order of these calls; AddMrgd adds nothing
                        // when the mesh has no MRGD data.
                        var ascf = new AscfFile();
                        ascf.AddMrgd(mesh);
                        ascf.AddFseq(mesh, frameNames);
                        ascf.AddFrmd(mesh, frameNames);
                        ascf.AddRfrm(mesh, frameNames);
                        ascf.AddTris(mesh);

                        var skinChunk = new MdxSkinChunk();
                        // The skin record names "skin1" without an extension, matching the
                        // skin1.bmp written below, and takes its size from the bitmap.
                        skinChunk.Skins.Add(new MdxSkin
                        {
                            Width = bmp.Width,
                            Height = bmp.Height,
                            BitDepth = 16,
                            FileName = "skin1"
                        });
                        
                        ascf.Entries.Add(skinChunk);
                
                        // File.Create overwrites an existing .mdx of the same mesh name.
                        using (var fs = File.Create(Path.Combine(meshDir, mesh.Name + ".mdx")))
                        using (var bw = new BinaryWriter(fs))
                        {
                            ascf.Serialize(bw);
                        }

                        // Drawing the indexed bitmap onto a 24-bit RGB bitmap turns palette
                        // indices into direct colours, so skin1.bmp is saved as a 24-bit BMP.
                        using (var rgb24 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format24bppRgb))
                        {
                            using (var graphics = Graphics.FromImage(rgb24))
                            {
                                graphics.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                            }

                            rgb24.Save(Path.Combine(meshDir, "skin1.bmp"), ImageFormat.Bmp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps every frame index from 0 to AnimFrames-1 to a unique name, which the chunk builders
        /// look up by index. Sequences claim their frames in AnimSeqs order; a frame keeps the
        /// first name it gets. For example, sequence "walk" with frames [3,4,3,5] gives
        /// 3→walk001_000, 4→walk002_000 and 5→walk003_000, and the second 3 is skipped.
        /// </summary>
        private static Dictionary<int, string> GenerateFrameNames(UMesh mesh)
        {
            // Tracks the skip below, so only the first "idle6" sequence of a mesh named "duke" is
            // left out of naming.
            var idle6found = false;
            var frameNames = new Dictionary<int, string>();
            // The last frame is named first, so no sequence can rename it; AddRfrm writes it as
            // the reference frame.
            frameNames[mesh.AnimFrames - 1] = $"{mesh.Name}_000";
            
            foreach (var animSeq in mesh.AnimSeqs)
            {
                // A sequence named "all", in any letter case, gives no names; its frames are named
                // by later sequences or by the loop below.
                if(animSeq.Name.Name.Equals("all", StringComparison.OrdinalIgnoreCase)) continue;
                if (animSeq.Name.Name == "idle6" && mesh.Name == "duke" && !idle6found)
                {
                    idle6found = true;
                    continue;
                }
                
                // cnt restarts at 1 for each sequence and counts only frames this sequence names,
                // so the numbering has no gaps.
                for (int i = 0, cnt = 1; i < animSeq.Frames.Count; i++)
                {
                    var frame = animSeq.Frames[i];
                    if (!frameNames.ContainsKey(frame))
                    {
                        frameNames[frame] = $"{animSeq.Name.Name}{cnt:000}_000";
                        cnt++;
                    }
                }
            }

            // Frames that no sequence names fall back to the mesh name and their 1-based index:
            // frame 6 of mesh "hand" becomes "hand007_000".
            for (int i = 0; i < mesh.AnimFrames; i++)
            {
                if (!frameNames.ContainsKey(i))
                {
                    frameNames[i] = $"{mesh.Name}{i + 1:000}_000";
                }
            }

            return frameNames;
        }
    
        /// <summary>
        /// Builds an 8-bit indexed bitmap of the mip's size, fills its 256 palette slots from the
        /// package palette with red and blue swapped, then copies the mip's index bytes into the
        /// pixel buffer.
        /// </summary>
        private static Bitmap CreateBitmap( UTexture.MipMap mip, UPalette p )
        {
            var bmp = new Bitmap(mip.USize, mip.VSize, PixelFormat.Format8bppIndexed);
            // Bitmap.Palette returns a copy, so the edited palette only takes effect when it is
            // assigned back after the loop.
            var palette = bmp.Palette;

            // Requires p.Colors to hold at least 256 entries.
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = p.Colors[i].ToColorBGR();
            }
        
            bmp.Palette = palette;

            var bmpData = bmp.LockBits(new Rectangle(0, 0, mip.USize, mip.VSize), ImageLockMode.WriteOnly,
                PixelFormat.Format8bppIndexed);

            // The copy is capped at the locked buffer size, with Abs covering a negative stride.
            // For example, a 256×256 mip has 65536 bytes and stride 256, so all 65536 bytes are
            // copied.
            var copyLength = (int) Math.Min(mip.Data.Length, (long) Math.Abs(bmpData.Stride) * bmpData.Height);
            Marshal.Copy(mip.Data, 0, bmpData.Scan0, copyLength);
            
            // The bits must be unlocked before the bitmap can be drawn or saved by the caller.
            bmp.UnlockBits(bmpData);
        
            return bmp;
        }

        /// <summary>
        /// Walks package.Objects in order and returns the first object assignable to T, or null
        /// when none matches.
        /// </summary>
        private static T LoadFirstObject<T>( UnrealPackage package ) where T : UObject
        {
            foreach (var obj in package.Objects)
            {
                if (!(obj is T result)) continue;
            
                // Only an object in state 0 is deserialized here; an object in any other state is
                // returned as it is.
                if(obj.DeserializationState == 0)
                    result.BeginDeserializing();

                return result;
            }

            return default(T);
        }
    }
}
