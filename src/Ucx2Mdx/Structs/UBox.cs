/*
 * Box read from a package as a min vector, a max vector and a validity byte; Serialize throws, so
 * it is used only for reading.
 */
using System;
using UELib;

namespace Ucx2Mdx
{
    public struct UBox : IUnrealSerializableClass, IUnrealDeserializableClass
    {
        public UVector Min;
        public UVector Max;
        public byte IsValid;

        public void Deserialize( IUnrealStream stream )
        {
            Min.Deserialize(stream);
            Max.Deserialize(stream);

            IsValid = stream.ReadByte();
        }

        public void Serialize(IUnrealStream stream)
        {
            throw new NotSupportedException();
        }
    }
}
