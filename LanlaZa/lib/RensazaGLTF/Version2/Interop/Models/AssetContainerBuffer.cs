using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using RensazaGLTF.Version2.Specification.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;

namespace RensazaGLTF.Version2.Interop.Models
{
    /// <inheritdoc cref="IBuffer"/>
    /// <remarks>Its bytes are kept in memory and written to the binary chunk of a GLB file, so it has no URI.</remarks>
    public sealed class AssetContainerBuffer : IBuffer
    {
        private byte[] _Content;
        private uint _ByteLength;

        internal AssetContainerBuffer(int Index, byte[] Content)
        {
            this.Index = Index;
            _Content = Content;
            _ByteLength = (uint)Content.Length;
        }

        public int Index { get; }

        public uint ByteLength => Volatile.Read(ref _ByteLength);

        public string Uri => null;

        public BufferUriFormat GetUriFormat()
            => BufferUriFormat.ExternalBufferFormat;

        /// <summary>
        /// Appends <paramref name="Data"/> at the first offset from the end that is a multiple of <paramref name="Alignment"/>, and pads the buffer with zeros to the next multiple; the container's lock must be held.
        /// </summary>
        /// <returns>The offset of the data.</returns>
        internal uint _Append(ReadOnlySpan<byte> Data, uint Alignment)
        {
            uint Offset = _Align(_ByteLength, Alignment);
            uint Length = _Align(checked(Offset + (uint)Data.Length), Alignment);
            if (Length > _Content.Length)
            {
                // The array grows by doubling; the bytes past the data stay zero, which pads it.
                var Content = new byte[Math.Max(Length, Math.Min(2L * _Content.Length, int.MaxValue))];
                Array.Copy(_Content, Content, _ByteLength);
                Volatile.Write(ref _Content, Content);
            }

            Data.CopyTo(_Content.AsSpan((int)Offset));
            // The length is published after the array, and read before it, so that a reader never
            // sees a length longer than its array.
            Volatile.Write(ref _ByteLength, Length);
            return Offset;
        }

        private static uint _Align(uint Value, uint Alignment)
            => checked((Value + Alignment - 1u) / Alignment * Alignment);

        public IEnumerator<byte> GetEnumerator()
        {
            uint ByteLength = Volatile.Read(ref _ByteLength);
            byte[] Content = Volatile.Read(ref _Content);
            for (uint i = 0u; i < ByteLength; ++i)
            {
                yield return Content[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
            => GetEnumerator();
    }
}
