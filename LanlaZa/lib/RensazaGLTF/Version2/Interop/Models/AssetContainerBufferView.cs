using RensazaGLTF.Version2.Specification.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;

namespace RensazaGLTF.Version2.Interop.Models
{
    /// <inheritdoc cref="IBufferView"/>
    /// <remarks>Its elements are packed tightly, so it has no stride; it moves only when the container's buffers are replaced.</remarks>
    public sealed class AssetContainerBufferView : IBufferView
    {
        internal AssetContainerBufferView(int Index, IBuffer Buffer, uint ByteOffset, uint ByteLength, BufferViewTarget Target)
        {
            this.Index = Index;
            this.Buffer = Buffer;
            this.ByteOffset = ByteOffset;
            this.ByteLength = ByteLength;
            this.Target = Target;
        }

        public int Index { get; }

        public string Name => null;

        public IBuffer Buffer { get; private set; }

        public uint ByteLength { get; }

        public uint ByteStride => 0u;

        public uint ByteOffset { get; private set; }

        public BufferViewTarget Target { get; }

        /// <summary>
        /// Moves the view to <paramref name="ByteOffset"/> in <paramref name="Buffer"/>; the container's lock must be held.
        /// </summary>
        internal void _MoveTo(IBuffer Buffer, uint ByteOffset)
        {
            this.Buffer = Buffer;
            this.ByteOffset = ByteOffset;
        }
    }
}
