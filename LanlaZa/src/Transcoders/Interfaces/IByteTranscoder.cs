using System;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.Transcoders.Interfaces
{
    /// <summary>
    /// Describes a type that is capable of converting a generic type <typeparamref name="TTarget"/> to serialized data and vice-versa.
    /// </summary>
    /// <typeparam name="TTarget">Any serializable type.</typeparam>
    public interface IByteTranscoder<TTarget> : IByteTranscoder
    {
        /// <summary>
        /// Transcodes the specified <paramref name="Value"/> to a <see cref="byte"/> buffer.
        /// </summary>
        /// <param name="Value">Desired <typeparamref name="TTarget"/> value.</param>
        byte[] Transcode([NotNull] TTarget Value);

        /// <summary>
        /// Transcode the <paramref name="Value"/> to it's serialized representation in the target <paramref name="Target"/>.
        /// </summary>
        /// <param name="Value">Value to transcode.</param>
        /// <param name="Target">Destination for the serialized data to be written to.</param>
        /// <returns>The number of bytes written to the current <paramref name="Target"/>.</returns>
        ulong Transcode([NotNull] TTarget Value, [NotNull] Span<byte> Target);

        /// <summary>
        /// Converts the given <paramref name="Value"/> to an instance of type <typeparamref name="TTarget"/>.
        /// </summary>
        /// <param name="Value">Serialized data.</param>
        (TTarget Value, ulong BytesRead) Transcode([NotNull] ReadOnlySpan<byte> Value);
    }

    /// <summary>
    /// Details a transcoder that can be used to calculate storage requirements for a serializable value.
    /// </summary>
    public interface IByteTranscoder
    {
        /// <summary>
        /// Gets the number of bytes required to represent an instance of <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value">Dynamic <see cref="object"/> value.</param>
        ulong EvalBytesToWrite([NotNull] object Value);

        /// <summary>
        /// Gets the number of bytes required to represent the serialized value specified in <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value">Serialized data.</param>
        ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value);
    }
}
