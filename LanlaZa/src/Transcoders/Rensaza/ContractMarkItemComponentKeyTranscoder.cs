/*
 * Encodes a contract mark item component key to bytes and back. The layout is a flag region, then
 * the fixed AttributesID and GeometryID, then Name only when it is non-null. The writer reserves
 * the flag bytes, writes both Guids and the optional Name after them, and writes the flag last,
 * once it knows whether Name was present. _EvalBytesToWrite sizes a write, EvalBytesToRead sizes
 * an encoding from its flag, and the reader steps through the same order with a shared offset via
 * _FromBytes, so all three must keep that order.
 */
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using LanlaZa.Factories;
using LanlaZa.Rensaza;
using LanlaZa.Rensaza.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.Rensaza.Enums;
using LanlaZa.Transcoders.System;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.Transcoders.Rensaza
{
    /// <summary><inheritdoc cref="ContractMarkItemComponentKey"/></summary>
    internal sealed class ContractMarkItemComponentKeyTranscoder : IByteTranscoder<IContractMarkItemComponentKey>, IByteTranscoder<ContractMarkItemComponentKey>
    {
        #region Constant, Static, ReadOnly

        /// <summary>
        /// The only bit this code sets or tests is Name, which tells the reader whether a string
        /// follows the two Guids.
        /// </summary>
        private static readonly IByteTranscoder<ContractMarkItemComponentKeyNullableProperties> _FlagTranscoder =
            new EnumTranscoder<ContractMarkItemComponentKeyNullableProperties>();

        private static readonly byte _NullablesFlagByteLength =
            EnumTranscoder<ContractMarkItemComponentKeyNullableProperties>._ByteLength;

        /// <summary>
        /// Byte count of the fixed AttributesID and GeometryID fields; EvalBytesToRead skips them
        /// by this constant, so it must equal what the Guid transcoder writes for two values.
        /// </summary>
        private const byte _NonNullablesByteLength = 32;

        /// <summary>
        /// Size of an unnamed key: with a flag of F bytes it is F + 32.
        /// </summary>
        private static readonly byte _MinByteLength =
            (byte)(_NullablesFlagByteLength + _NonNullablesByteLength);

        private static readonly IByteTranscoder<string?> _StringTranscoder =
            Transcoder.GetStringTranscoder();

        private static readonly IByteTranscoder<Guid> _GuidTranscoder =
            Transcoder.GetGuidTranscoder();

        #endregion


        #region FromBytes

        /// <param name="Transcoder">Transcoder to be used. </param>
        /// <param name="Value">Merged Span of Flag bytes + Values bytes. </param>
        /// <param name="Offset">Number of bytes to offset into the Value span.
        /// <br/>&#160; •  Ref parameter so that the offset can continually 
        /// be incremented across other transcodes. </param>
        internal static T _FromBytes<T>(IByteTranscoder<T> Transcoder, ReadOnlySpan<byte> Value, ref ulong Offset)
        {
            // Decodes from the current offset and advances the ref Offset by the bytes consumed,
            // so successive calls read consecutive fields.
            var (Result, TranscodeOffsetValue) = Transcoder.Transcode(Value.Slice((int)Offset));
            Offset += TranscodeOffsetValue;
            return Result;
        }

        #endregion


        #region WriteBytes

        private static byte[] _Transcode(
            [NotNull] IContractMarkItemComponentKey Value)
        {
            // The array is sized exactly by _EvalBytesToWrite, so the write fills it completely.
            byte[] Target = new byte[_EvalBytesToWrite(Value)];
            _Transcode(Value, Target);
            return Target;
        }

        internal static ulong _Transcode(
            [NotNull] IContractMarkItemComponentKey Value,
            [NotNull] Span<byte> Target)
        {
            // Writing starts past the flag region, which is filled only at the end.
            ulong Offset = _NullablesFlagByteLength;
            ContractMarkItemComponentKeyNullableProperties NullablesFlag = ContractMarkItemComponentKeyNullableProperties.None;

            // AttributesID precedes GeometryID, the order the reader expects; changing it here
            // alone would swap the two IDs on decode.
            Offset += _GuidTranscoder.Transcode(Value.AttributesID, Target.Slice((int)Offset));
            Offset += _GuidTranscoder.Transcode(Value.GeometryID, Target.Slice((int)Offset));

            // A null Name writes no bytes and leaves its bit clear, so the encoding stays at the
            // minimum size.
            if (Value.Name is not null)
            {
                NullablesFlag |= ContractMarkItemComponentKeyNullableProperties.Name;
                Offset += _StringTranscoder.Transcode(Value.Name, Target.Slice((int)Offset));
            }

            // Written last because the Name bit is known only after the branch above; it goes into
            // the leading bytes, where both readers look.
            _FlagTranscoder.Transcode(NullablesFlag, Target.Slice(0, _NullablesFlagByteLength));
            return Offset;
        }

        internal static ulong _EvalBytesToWrite(IContractMarkItemComponentKey Value)
        {
            // The all-null size plus the string's encoded size when Name is present, mirroring the
            // writer.
            ulong TotalLength = _MinByteLength;
            if (Value.Name is not null)
                TotalLength += _StringTranscoder.EvalBytesToWrite(Value.Name);
            return TotalLength;
        }

        #endregion


        #region API

        /// <inheritdoc/> 
        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value)
        {
            // Offset starts at the number of bytes the flag took.
            var (Flag, Offset) = _FlagTranscoder.Transcode(Value);
            // None means no Name, so the size is the minimum. Otherwise the 32 fixed bytes are
            // skipped and the string's length is measured. Example: a Name set gives flag bytes +
            // 32 + the string's encoded length.
            if (Flag is not ContractMarkItemComponentKeyNullableProperties.None)
            {
                Offset += _NonNullablesByteLength;
                if (Flag.HasFlag(ContractMarkItemComponentKeyNullableProperties.Name))
                    Offset += _StringTranscoder.EvalBytesToRead(Value.Slice((int)Offset));
                return Offset;
            }
            else
            {
                return _MinByteLength;
            }
        }

        /// <inheritdoc/> 
        public ulong EvalBytesToWrite([NotNull] object Value)
        {
            // The null check runs first; a value of any other type goes to ThrowHelper with the
            // invalid-cast target instead of returning a size.
            if (ThrowHelper.AssertArgumentNotNull(Value) is IContractMarkItemComponentKey cik)
                return _EvalBytesToWrite(cik);
            else
                return ThrowHelper.Throw(ExceptionTypeTarget.InvalidCast,
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.Invalid_WrongType, Value.GetType()));
        }

        #endregion


        #region IByteTranscoder<IContractMarkItemComponentKey>      

        /// <inheritdoc/> 
        public byte[] Transcode(
            [NotNull] IContractMarkItemComponentKey Value)
                => _Transcode(Value);

        /// <inheritdoc/> 
        public ulong Transcode(
            [NotNull] IContractMarkItemComponentKey Value, 
            [NotNull] Span<byte> Target)
                => _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target)
                    .Slice(0, (int)_EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value))));

        /// <inheritdoc/> 
        (IContractMarkItemComponentKey, ulong) IByteTranscoder<IContractMarkItemComponentKey>.Transcode(
            [NotNull] ReadOnlySpan<byte> Value)
        {
            // Reuses the concrete decoder; its tuple converts to the interface-typed one.
            return Transcode(Value);
        }
        #endregion


        #region IByteTranscoder<ContractMarkItemComponentKey>

        /// <inheritdoc/> 
        public byte[] Transcode(
            [NotNull] ContractMarkItemComponentKey Value)
                => _Transcode(Value);

        /// <inheritdoc/> 
        public ulong Transcode(
            [NotNull] ContractMarkItemComponentKey Value,
            [NotNull] Span<byte> Target)
                => _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target)
                    .Slice(0, (int)_EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value))));

        /// <inheritdoc/> 
        public (ContractMarkItemComponentKey Value, ulong BytesRead) Transcode(
            ReadOnlySpan<byte> Value)
        {
            // The flag is read first and Offset starts just past it, where the writer placed the
            // Guids.
            var (Flag, Offset) = _FlagTranscoder.Transcode(Value);

            // Both Guids are read whatever the flag holds, since the writer always emits them.
            Guid AttributesID = _FromBytes(_GuidTranscoder, Value, ref Offset);
            Guid GeometryID = _FromBytes(_GuidTranscoder, Value, ref Offset);
            string? Name = null;

            // Name is decoded only when its bit is set; otherwise it stays null and no bytes are
            // consumed.
            if (Flag is not ContractMarkItemComponentKeyNullableProperties.None)
            {
                Name = Flag.HasFlag(ContractMarkItemComponentKeyNullableProperties.Name)
                    ? _FromBytes(_StringTranscoder, Value, ref Offset)
                    : null;
            }

            // The constructor takes Name, AttributesID and GeometryID in that order, and the
            // returned offset is the total number of bytes consumed.
            return (new(Name, AttributesID, GeometryID), Offset);
        }

        #endregion
    }
}
