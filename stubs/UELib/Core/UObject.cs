// Stand-in for UELib, the Unreal package library that Ucx2Mdx was written against: objects, names and arrays.
using System.Collections.Generic;

namespace UELib.Core
{
    public class UObject
    {
        public string Name { get; internal set; }
        public int DeserializationState { get; private set; }

        protected internal IUnrealStream _Buffer;
        internal int SerialOffset;

        public void BeginDeserializing()
        {
            _Buffer.Position = SerialOffset;
            Deserialize();
            DeserializationState = 1;
        }

        // Passes the tagged properties, up to the name "None".
        protected virtual void Deserialize()
        {
            for (var name = _Buffer.ReadNameReference(); name.Name != "None"; name = _Buffer.ReadNameReference())
            {
                var info = _Buffer.ReadByte();
                var type = info & 0x0F;
                if (type == 10)
                {
                    _Buffer.ReadNameReference(); // the struct's name
                }

                var sizeCode = (info >> 4) & 0x07;
                var size = sizeCode == 5 ? _Buffer.ReadByte()
                    : sizeCode == 6 ? _Buffer.ReadUInt16()
                    : sizeCode == 7 ? _Buffer.ReadInt32()
                    : new[] { 1, 2, 4, 12, 16 }[sizeCode];

                if (type == 3)
                {
                    continue; // a bool's value is bit 7 of the info byte
                }

                if ((info & 0x80) != 0)
                {
                    var first = _Buffer.ReadByte();
                    _Buffer.Position += (first & 0x80) == 0 ? 0 : (first & 0x40) == 0 ? 1 : 3;
                }

                _Buffer.Position += size;
            }
        }
    }

    public class UName
    {
        public string Name { get; }

        internal UName( string name )
        {
            Name = name;
        }
    }

    public class UArray<T> : List<T>
    {
        public UArray()
        {
        }

        public UArray( int capacity ) : base(capacity)
        {
        }
    }
}
