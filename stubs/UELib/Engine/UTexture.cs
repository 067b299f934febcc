// Stand-in for UELib, the Unreal package library that Ucx2Mdx was written against: textures and palettes.
using System;
using UELib.Core;
using UELib.Core.Types;

namespace UELib.Engine
{
    public class UTexture : UObject
    {
        public UArray<MipMap> Mips;

        protected override void Deserialize()
        {
            base.Deserialize();

            _Buffer.ReadArray(out Mips);
        }

        public class MipMap : IUnrealSerializableClass
        {
            public int USize, VSize;
            public byte[] Data;

            public void Deserialize( IUnrealStream stream )
            {
                if (stream.Package.Version >= 63)
                {
                    stream.ReadInt32(); // offset just past the data
                }

                Data = new byte[UnrealStreamImplementations.ReadLength(stream)];
                for (int i = 0; i < Data.Length; i++)
                {
                    Data[i] = stream.ReadByte();
                }

                USize = stream.ReadInt32();
                VSize = stream.ReadInt32();
                stream.ReadByte(); // UBits
                stream.ReadByte(); // VBits
            }

            public void Serialize( IUnrealStream stream )
            {
                throw new NotSupportedException();
            }
        }
    }

    public class UPalette : UObject
    {
        public UArray<UColor> Colors;

        protected override void Deserialize()
        {
            base.Deserialize();

            _Buffer.ReadArray(out Colors);
        }
    }
}
