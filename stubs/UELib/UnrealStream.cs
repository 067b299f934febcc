// Stand-in for UELib, the Unreal package library that Ucx2Mdx was written against: the package's stream and its readers.
using System;
using System.IO;
using UELib.Core;

namespace UELib
{
    public interface IUnrealStream
    {
        UnrealPackage Package { get; }
        long Position { get; set; }
        long LastPosition { get; set; }

        byte ReadByte();
        short ReadInt16();
        ushort ReadUInt16();
        int ReadInt32();
        uint ReadUInt32();
        float ReadFloat();
    }

    public interface IUnrealDeserializableClass
    {
        void Deserialize( IUnrealStream stream );
    }

    public interface IUnrealSerializableClass : IUnrealDeserializableClass
    {
        void Serialize( IUnrealStream stream );
    }

    internal class UnrealStream : BinaryReader, IUnrealStream
    {
        public UnrealPackage Package { get; }

        public long Position
        {
            get { return BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public long LastPosition { get; set; }

        public UnrealStream( UnrealPackage package, Stream stream ) : base(stream)
        {
            Package = package;
        }

        public float ReadFloat()
        {
            return ReadSingle();
        }
    }

    public static class UnrealStreamImplementations
    {
        // A compact index: sign and 6 bits in the first byte, then 7 bits a byte while bit 7 says more follow.
        internal static int ReadIndex( this IUnrealStream stream )
        {
            var first = stream.ReadByte();
            var value = first & 0x3F;
            var more = (first & 0x40) != 0;
            for (int shift = 6; more && shift <= 27; shift += 7)
            {
                var next = stream.ReadByte();
                value |= (next & 0x7F) << shift;
                more = (next & 0x80) != 0;
            }

            return (first & 0x80) != 0 ? -value : value;
        }

        public static int ReadLength( IUnrealStream stream )
        {
            return stream.ReadIndex();
        }

        public static UName ReadNameReference( this IUnrealStream stream )
        {
            return stream.Package.Names[stream.ReadIndex()];
        }

        public static void ReadArray<T>( this IUnrealStream stream, out UArray<T> array )
            where T : IUnrealSerializableClass, new()
        {
            array = ReadItems(stream, () =>
            {
                var item = new T();
                item.Deserialize(stream);
                return item;
            });
        }

        public static void ReadArray( this IUnrealStream stream, out UArray<int> array )
        {
            array = ReadItems(stream, stream.ReadInt32);
        }

        public static void ReadArray( this IUnrealStream stream, out UArray<UName> array )
        {
            array = ReadItems(stream, stream.ReadNameReference);
        }

        private static UArray<T> ReadItems<T>( IUnrealStream stream, Func<T> readItem )
        {
            var count = ReadLength(stream);
            var array = new UArray<T>(count);
            for (int i = 0; i < count; i++)
            {
                array.Add(readItem());
            }

            return array;
        }
    }
}
