/*
 * Adds ReadArray overloads for byte and short arrays, each reading a length and then that many
 * elements, plus the colour conversion used for the skin palette. Both readers save the stream
 * position before reading and store it in LastPosition afterwards.
 */
using System.Drawing;
using UELib;
using UELib.Core;
using UELib.Core.Types;

namespace Ucx2Mdx
{
    public static class UnrealExtensions
    {
        public static void ReadArray( this IUnrealStream stream, out UArray<byte> array )
        {
            var position = stream.Position;

            // A length of 3 makes the loop read three bytes, and a length of 0 gives an empty
            // array.
            var lng = UnrealStreamImplementations.ReadLength(stream);
            array = new UArray<byte>(lng);

            for (int i = 0; i < lng; i++)
            {
                array.Add(stream.ReadByte());
            }

            stream.LastPosition = position;
        }
        
        public static void ReadArray( this IUnrealStream stream, out UArray<short> array )
        {
            var position = stream.Position;

            var lng = UnrealStreamImplementations.ReadLength(stream);
            array = new UArray<short>(lng);

            for (int i = 0; i < lng; i++)
            {
                array.Add(stream.ReadInt16());
            }

            stream.LastPosition = position;
        }

        /// <summary>
        /// Swaps red and blue and forces full opacity: UColor R=10, G=20, B=30 gives Color R=30,
        /// G=20, B=10.
        /// </summary>
        public static Color ToColorBGR( this UColor color )
        {
            return Color.FromArgb(255, color.B, color.G, color.R);
        }
    }
}
