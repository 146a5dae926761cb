using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Interfaces;
using RensazaDocument.Interfaces;

using LanlaZa.Factories;
using LanlaZa.Transcoders.Interfaces;

namespace LanlaZa.Transcoders.RensazaDocument.Collections
{
    /// <summary>
    /// This is a thin wrapper that encodes a set in the same byte format as an attribute
    /// collection, so bytes from either transcoder can be read back by the other.
    /// </summary>
    internal sealed class IAttributeSetTranscoder : IByteTranscoder<ISet<IAttribute>>
    {
        #region Instance

        #region Methods

        /// <summary>
        /// Serializes <paramref name="Value"/> and stores the result in the returned value. In addition to the bytes you
        /// requested, the returned value will also include the bytes of a little-endian unsigned 64-bit integer that
        /// represented the entire byte count of the returned value.
        /// </summary>
        /// <param name="Value"> The instance you want to serialize. </param>
        /// <exception cref="InvalidOperationException"> <paramref name="Value"/>'s elements are null. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/>'s contains a name that is null, empty or consists of spaces.
        /// </exception>
        /// <exception cref="OutOfMemoryException"> <paramref name="Value"/> is too large to serialize at once. </exception>
        public byte[] Transcode([NotNull] ISet<IAttribute> Value) => _AttributeTranscoderComposite
            .Transcode(Value);

        /// <summary>
        /// Serializes <paramref name="Value"/> and stores the result in <paramref name="Target"/>. Returns the number of
        /// bytes that were written to <paramref name="Target"/>.
        /// 
        /// <paramref name="Target"/> must be have a length equal to or greater than the number of bytes required to
        /// serialize <paramref name="Value"/>. You can get that value using <see cref="EvalBytesToWrite(object)"/>.
        /// </summary>
        /// <param name="Value"> The instance you want to serialize. </param>
        /// <param name="Target"> The destination you want the serialized bytes to go. </param>
        /// <returns> The number of bytes written to <paramref name="Target"/>. </returns>
        /// <exception cref="InvalidOperationException"> <paramref name="Value"/>'s elements are null. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/>'s contains a name that is null, empty or consists of spaces.
        /// </exception>
        public ulong Transcode([NotNull] ISet<IAttribute> Value, [NotNull] Span<byte> Target) => _AttributeTranscoderComposite
            .Transcode(Value, Target);

        /// <summary>
        /// Deserializes <paramref name="Value"/> into a new instance of <see cref="ISet{T}"/> containing 
        /// <see cref="IAttribute"/> and returns it alongside the total count measured in bytes that <paramref name="Value"/>
        /// was deserialized from.
        /// </summary>
        /// <param name="Value"> The bytes you want to deserialize. </param>
        /// <exception cref="InvalidDataException"> <paramref name="Value"/> contains invalid data for deserialization. </exception>
        /// <exception cref="OutOfMemoryException"> 
        /// <paramref name="Value"/> contains too many deserialized bytes to represent in memory at once.
        /// </exception>
        public (ISet<IAttribute> Value, ulong BytesRead) Transcode([NotNull] ReadOnlySpan<byte> Value)
        {
            // A new HashSet is created on each call. Duplicate attributes in the bytes collapse
            // according to the HashSet's equality, while the returned byte count still covers
            // every element read.
            return IAttributeCollectionTranscoder._Transcode<HashSet<IAttribute>>(
                Value.AssertArgumentNotNull().Slice(0, (int)_EvalBytesToRead(Value)), new HashSet<IAttribute>());
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// All serialization goes through the collection transcoder, so the set format cannot
        /// diverge from the collection format.
        /// </summary>
        private readonly IByteTranscoder<ICollection<IAttribute>> _AttributeTranscoderComposite =
            Transcoder.GetIAttributeCollectionTranscoder();

        /// <summary>
        /// Eval the byte count required to deserialize an instance from <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value"> The bytes you want to evaluate. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="Value"/> is convertible to null. </exception>
        /// <exception cref="FormatException">
        /// <paramref name="Value"/> is an invalid input for deserialization.
        /// </exception>
        internal static ulong _EvalBytesToRead([SuppressMessage("ReSharper", "UnusedVariable")] [NotNull]
            ReadOnlySpan<byte> Value) => IAttributeCollectionTranscoder._EvalBytesToRead(Value);

        #endregion
        #endregion
        #region IByteTranscoder<ISet<IAttribute>>

        /// <summary>
        /// Eval the byte count required to deserialize an instance from <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value"> The bytes you want to evaluate. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="Value"/> is a span of nulls. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/> is an invalid input for deserialization.
        /// </exception>
        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) => _AttributeTranscoderComposite.EvalBytesToRead(Value);

        /// <summary>
        /// Eval the byte count required to serialize <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value"> The instance you want to evaluate. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="Value"/> is null. </exception>
        public ulong EvalBytesToWrite([NotNull] object Value) => _AttributeTranscoderComposite.EvalBytesToWrite(Value);

        #endregion
    }
}
