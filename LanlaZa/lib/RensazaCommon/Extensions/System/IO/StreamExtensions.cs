using System.IO;

namespace RensazaCommon.Extensions.System.IO
{
    /// <summary>
    /// Extensions of streams.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Writes <paramref name="Padding"/> bytes until the length of <paramref name="This"/> is a multiple of <paramref name="Boundary"/>.
        /// </summary>
        public static void AlignToBoundary(this Stream This, uint Boundary, byte Padding)
        {
            while (This.Length % Boundary != 0)
            {
                This.WriteByte(Padding);
            }
        }
    }
}
