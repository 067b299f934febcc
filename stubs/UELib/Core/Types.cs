// Stand-in for UELib, the Unreal package library that Ucx2Mdx was written against: the common structs.
using System;
using UELib.Core;

namespace UELib
{
    public struct UVector
    {
        public float X, Y, Z;

        public void Deserialize( IUnrealStream stream )
        {
            X = stream.ReadFloat();
            Y = stream.ReadFloat();
            Z = stream.ReadFloat();
        }
    }
}

namespace UELib.Core
{
    public struct USphere : IUnrealSerializableClass
    {
        public float X, Y, Z, W;

        public void Deserialize( IUnrealStream stream )
        {
            X = stream.ReadFloat();
            Y = stream.ReadFloat();
            Z = stream.ReadFloat();
            if (stream.Package.Version >= 62)
            {
                W = stream.ReadFloat();
            }
        }

        public void Serialize( IUnrealStream stream )
        {
            throw new NotSupportedException();
        }
    }

    public struct URotator
    {
        public int Pitch, Yaw, Roll;

        public void Deserialize( IUnrealStream stream )
        {
            Pitch = stream.ReadInt32();
            Yaw = stream.ReadInt32();
            Roll = stream.ReadInt32();
        }
    }
}

namespace UELib.Core.Types
{
    public struct UColor : IUnrealSerializableClass
    {
        public byte B, G, R, A;

        public void Deserialize( IUnrealStream stream )
        {
            B = stream.ReadByte();
            G = stream.ReadByte();
            R = stream.ReadByte();
            A = stream.ReadByte();
        }

        public void Serialize( IUnrealStream stream )
        {
            throw new NotSupportedException();
        }
    }
}
