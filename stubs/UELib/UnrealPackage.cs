// Stand-in for UELib, the Unreal package library that Ucx2Mdx was written against, which no registry serves.
// It reads an Unreal (engine 1) package file as ../shared/ue1-package.md describes, with only what src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UELib.Core;
using UELib.Engine;

namespace UELib
{
    public static class UnrealLoader
    {
        public static UnrealPackage LoadPackage( string path, FileAccess access )
        {
            return new UnrealPackage(new FileStream(path, FileMode.Open, access));
        }
    }

    public class UnrealPackage : IDisposable
    {
        private readonly Dictionary<string, Type> _ClassTypes = new Dictionary<string, Type>
        {
            { "Texture", typeof(UTexture) },
            { "Palette", typeof(UPalette) }
        };

        private readonly List<UName> _ImportNames = new List<UName>();
        private readonly List<(int Class, UName Name, int SerialOffset)> _Exports = new List<(int, UName, int)>();
        private readonly UnrealStream _Stream;

        internal ushort Version { get; }
        internal List<UName> Names { get; } = new List<UName>();
        public List<UObject> Objects { get; } = new List<UObject>();

        internal UnrealPackage( Stream stream )
        {
            _Stream = new UnrealStream(this, stream);
            // The signature is read but never compared, so any file is parsed as a package; UELib
            // throws on a file that lacks the package signature.
            _Stream.ReadUInt32(); // signature
            Version = _Stream.ReadUInt16();
            _Stream.ReadUInt16(); // licensee version
            _Stream.ReadUInt32(); // package flags
            var nameCount = _Stream.ReadInt32();
            var nameOffset = _Stream.ReadInt32();
            var exportCount = _Stream.ReadInt32();
            var exportOffset = _Stream.ReadInt32();
            var importCount = _Stream.ReadInt32();
            var importOffset = _Stream.ReadInt32();

            _Stream.Position = nameOffset;
            for (int i = 0; i < nameCount; i++)
            {
                if (Version >= 64)
                {
                    _Stream.ReadIndex(); // length, the zero byte included
                }

                var bytes = new List<byte>();
                for (var b = _Stream.ReadByte(); b != 0; b = _Stream.ReadByte())
                {
                    bytes.Add(b);
                }

                Names.Add(new UName(Encoding.ASCII.GetString(bytes.ToArray())));
                _Stream.ReadUInt32(); // flags
            }

            _Stream.Position = importOffset;
            for (int i = 0; i < importCount; i++)
            {
                _Stream.ReadIndex(); // class package
                _Stream.ReadIndex(); // class name
                _Stream.ReadInt32(); // outer
                _ImportNames.Add(_Stream.ReadNameReference());
            }

            _Stream.Position = exportOffset;
            for (int i = 0; i < exportCount; i++)
            {
                var classIndex = _Stream.ReadIndex();
                _Stream.ReadIndex(); // super
                _Stream.ReadInt32(); // outer
                var name = _Stream.ReadNameReference();
                _Stream.ReadUInt32(); // object flags
                var serialSize = _Stream.ReadIndex();
                _Exports.Add((classIndex, name, serialSize > 0 ? _Stream.ReadIndex() : 0));
            }
        }

        public void AddClassType( string className, Type type )
        {
            _ClassTypes[className] = type;
        }

        public void InitializePackage()
        {
            foreach (var export in _Exports)
            {
                var className = export.Class > 0 ? _Exports[export.Class - 1].Name.Name
                    : export.Class < 0 ? _ImportNames[-export.Class - 1].Name
                    : "Class";

                var obj = _ClassTypes.TryGetValue(className, out var type)
                    ? (UObject) Activator.CreateInstance(type)
                    : new UObject();
                obj.Name = export.Name.Name;
                obj._Buffer = _Stream;
                obj.SerialOffset = export.SerialOffset;
                Objects.Add(obj);
            }
        }

        public void Dispose()
        {
            _Stream.Dispose();
        }
    }
}
