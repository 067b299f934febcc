/*
 * Reads mesh data from a package stream into UMesh and its nested records. Each Deserialize reads
 * its fields in a fixed order, and UMesh.Deserialize chains its reads after UPrimitive's, so the
 * order must match the stored layout byte for byte: any missing or extra read shifts every later
 * field. Some ints are read only to advance the stream and are not kept. Serialize throws
 * NotSupportedException in every type here.
 */
using System;
using UELib;
using UELib.Core;

namespace Ucx2Mdx
{
    /// <summary>
    /// Per-frame data of 16 scale vectors followed by 16 translation vectors.
    /// </summary>
    public class UMeshFrameInfo : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public readonly UVector[] Scales = new UVector[MdxConstants.MaxGroups];
        public readonly UVector[] Translates = new UVector[MdxConstants.MaxGroups];

        public void Deserialize( IUnrealStream stream )
        {
            for (int i = 0; i < Scales.Length; i++)
            {
                // Calling Deserialize on an array element fills the struct in the array itself, so
                // the values are kept.
                Scales[i].Deserialize(stream);
            }
        
            for (int i = 0; i < Translates.Length; i++)
            {
                Translates[i].Deserialize(stream);
            }
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 4-byte vertex with X, Y, Z and then the group; MdxVert writes the group first.
    /// </summary>
    public struct UMeshVert : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public byte X, Y, Z, GroupNum;

        public void Deserialize( IUnrealStream stream )
        {
            X = stream.ReadByte();
            Y = stream.ReadByte();
            Z = stream.ReadByte();
            GroupNum = stream.ReadByte();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    public struct UMeshUV : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public byte U, V;

        public void Deserialize( IUnrealStream stream )
        {
            U = stream.ReadByte();
            V = stream.ReadByte();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 20-byte triangle: three ushort vertex indices, three byte UV pairs, a uint of flags and an
    /// int texture index.
    /// </summary>
    public class UMeshTri : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public readonly ushort[] iVertex = new ushort[3];
        public readonly UMeshUV[] Tex = new UMeshUV[3];
    
        public uint PolyFlags;
        public int TextureIndex;

        public void Deserialize( IUnrealStream stream )
        {
            iVertex[0] = stream.ReadUInt16();
            iVertex[1] = stream.ReadUInt16();
            iVertex[2] = stream.ReadUInt16();

            Tex[0].Deserialize(stream);
            Tex[1].Deserialize(stream);
            Tex[2].Deserialize(stream);

            PolyFlags = stream.ReadUInt32();
            TextureIndex = stream.ReadInt32();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A notify: a float time and the name of the function it calls.
    /// </summary>
    public struct UMeshAnimNotify : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public float Time;
        public UName Function;

        public void Deserialize( IUnrealStream stream )
        {
            Time = stream.ReadFloat();
            Function = stream.ReadNameReference();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Animation sequence: name and group names, start and frame count, notifies, rate, and Frames,
    /// the frame indices that GenerateFrameNames and AddFseq look up.
    /// </summary>
    public struct UMeshAnimSeq : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public UName Name;
        public UName Group;

        public int StartFrame, NumFrames;

        public UArray<UMeshAnimNotify> Notifys;

        public float Rate;

        public UArray<int> Frames;

        public void Deserialize( IUnrealStream stream )
        {
            Name = stream.ReadNameReference();
            Group = stream.ReadNameReference();

            StartFrame = stream.ReadInt32();
            NumFrames = stream.ReadInt32();

            stream.ReadArray(out Notifys);

            Rate = stream.ReadFloat();

            stream.ReadArray(out Frames);
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Per-vertex count and offset into the triangle list of triangles that touch the vertex.
    /// </summary>
    public struct UMeshVertConnect : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public int NumVertTriangles, TriangleListOffset;

        public void Deserialize( IUnrealStream stream )
        {
            NumVertTriangles = stream.ReadInt32();
            TriangleListOffset = stream.ReadInt32();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Mesh object read from a package. Main registers it for "Mesh" objects, and AscfFile reads
    /// its vertices, triangles, sequences, frame info and boxes.
    /// </summary>
    public class UMesh : UPrimitive
    {
        // Array of model vertices.
        public UArray<UMeshVert> Verts;

        // Texture triangles.
        public UArray<UMeshTri> Tris;

        /// <summary>
        /// Read right after Tris in the same record layout.
        /// </summary>
        public UArray<UMeshTri> Tris2;

        // Animation list.
        public UArray<UMeshAnimSeq> AnimSeqs;

        // Each Vert has a list of triangles that touch it.
        public UArray<UMeshVertConnect> Connects;

        // Indices of connected verts for each vertex.
        public UArray<int> VertLinks;

        // Mesh texture names.
        public UArray<UName> Textures;

        // Precomputed bounding boxes for each mesh frame.
        public UArray<UBox> BoundingBoxes;

        // Precomputed bounding spheres for each mesh frame
        public UArray<USphere> BoundingSpheres;

        // Mesh information.
        public int FrameVerts, AnimFrames;
        public UVector Scale, Origin;

        public URotator RotOrigin;
        public UArray<UMeshFrameInfo> FrameInfo;

        public UArray<byte> MRGPlayData;
        public UArray<short> UnknownData;
        public int NumTris2;

        protected override void Deserialize()
        {
            // UPrimitive's part reads the base object data, then a box and a sphere.
            base.Deserialize();
        
            _Buffer.ReadArray(out Verts);
            _Buffer.ReadArray(out Tris);
            _Buffer.ReadArray(out Tris2);
            _Buffer.ReadArray(out AnimSeqs);
            _Buffer.ReadArray(out Connects);
            // Box and sphere are read again here, so these values replace the ones read by
            // UPrimitive.
            BoundingBox.Deserialize(_Buffer);
            BoundingSphere.Deserialize(_Buffer);

            _Buffer.ReadArray(out VertLinks);
            _Buffer.ReadArray(out Textures);
            _Buffer.ReadArray(out BoundingBoxes);
            _Buffer.ReadArray(out BoundingSpheres);
            // Verts holds FrameVerts entries per frame, indexed as frame × FrameVerts + vertex,
            // which AddFrmd and AddRfrm depend on.
            FrameVerts = _Buffer.ReadInt32();
            AnimFrames = _Buffer.ReadInt32();
            // Two ints are read and dropped only to keep the stream in step.
            _Buffer.ReadInt32();
            _Buffer.ReadInt32();
            Scale.Deserialize(_Buffer);
            Origin.Deserialize(_Buffer);
            RotOrigin.Deserialize(_Buffer);
            // Three more ints are dropped for the same reason.
            _Buffer.ReadInt32();
            _Buffer.ReadInt32();
            _Buffer.ReadInt32();
            _Buffer.ReadArray(out FrameInfo);
            // These two use the byte and short ReadArray overloads in UnrealExtensions.
            _Buffer.ReadArray(out MRGPlayData);
            _Buffer.ReadArray(out UnknownData);
            NumTris2 = _Buffer.ReadInt32();
        }
    }
}
