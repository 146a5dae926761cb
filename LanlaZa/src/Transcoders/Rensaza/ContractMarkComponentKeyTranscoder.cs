/*
 * Encodes a contract mark component key to bytes and back. The layout is a flag region first, then
 * the fixed AttributesID and IsTopLevelContractMark fields, then Name, PrimaryContractMarkIDs and
 * PrimaryContractMarkItemIDs, each only when it is non-null. The writer reserves the flag region
 * and writes the fields after it, setting one flag bit per present nullable, then fills the flag
 * last. _EvalBytesToWrite sizes a write, EvalBytesToRead sizes an encoded value from its flag, and
 * the reader walks the same order through a shared offset via _FromBytes. All three must keep one
 * field order, or later fields decode from the wrong bytes.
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
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.Transcoders.Rensaza
{
    /// <summary><inheritdoc cref="ContractMarkComponentKey"/></summary>
    internal sealed class ContractMarkComponentKeyTranscoder : IByteTranscoder<IContractMarkComponentKey>, IByteTranscoder<ContractMarkComponentKey>
    {
        #region Constant, Static, ReadOnly

        /// <summary>
        /// Reads and writes the bit set that records which nullable properties follow the fixed
        /// fields; its bytes always sit at the very start of an encoding.
        /// </summary>
        private static readonly IByteTranscoder<ContractMarkComponentKeyNullableProperties> _FlagTranscoder =
            new EnumTranscoder<ContractMarkComponentKeyNullableProperties>();

        internal static readonly byte _NullablesFlagByteLength =
            EnumTranscoder<ContractMarkComponentKeyNullableProperties>._ByteLength;

        /// <summary>
        /// Byte count of the fixed AttributesID and IsTopLevelContractMark fields, which are
        /// written whatever the flag holds; EvalBytesToRead skips them by this constant, so it must
        /// match what the Guid and Boolean transcoders write.
        /// </summary>
        internal const byte _NonNullablesByteLength = 17;

        /// <summary>
        /// Size of an encoding whose nullable properties are all null: with a flag of F bytes it is
        /// F + 17.
        /// </summary>
        internal static readonly byte _MinByteLength =
            (byte)(_NullablesFlagByteLength + _NonNullablesByteLength);

        private static readonly IByteTranscoder<string?> _StringTranscoder =
            Transcoder.GetStringTranscoder();

        private static readonly IByteTranscoder<IReadOnlyCollection<Guid>?> _GuidCollectionTranscoder =
            Transcoder.GetGuidCollectionTranscoder();

        private static readonly IByteTranscoder<Guid> _GuidTranscoder =
            Transcoder.GetGuidTranscoder();

        private static readonly IByteTranscoder<bool> _BooleanTranscoder =
            Transcoder.GetBooleanTranscoder();

        #endregion


        #region FromBytes

        /// <param name="Transcoder">Transcoder to be used. </param>
        /// <param name="Value">Merged Span of Flag bytes + Values bytes. </param>
        /// <param name="Offset">Number of bytes to offset into the Value span.
        /// <br/>&#160; •  Ref parameter so that the offset can continually 
        /// be incremented across other transcodes. </param>
        internal static T _FromBytes<T>(IByteTranscoder<T> Transcoder, ReadOnlySpan<byte> Value, ref ulong Offset)
        {
            // Decodes from the current offset, and the transcoder reports how many bytes it
            // consumed; adding that to the ref Offset makes the next call start right after this
            // field.
            var (Result, TranscodeOffsetValue) = Transcoder.Transcode(Value.Slice((int)Offset));
            Offset += TranscodeOffsetValue;
            return Result;
        }

        #endregion


        #region WriteBytes

        private static byte[] _Transcode(
            [NotNull] IContractMarkComponentKey Value)
        {
            // The array is sized exactly by _EvalBytesToWrite, so the write below fills it with no
            // spare bytes.
            byte[] Target = new byte[_EvalBytesToWrite(Value)];
            _Transcode(Value, Target);
            return Target;
        }

        internal static ulong _Transcode(
            [NotNull] IContractMarkComponentKey Value,
            [NotNull] Span<byte> Target)
        {
            // Writing starts past the flag region, which is left untouched until every flag bit is
            // known.
            ulong Offset = _NullablesFlagByteLength;
            ContractMarkComponentKeyNullableProperties NullablesFlag = ContractMarkComponentKeyNullableProperties.None;

            Offset += _GuidTranscoder.Transcode(Value.AttributesID, Target.Slice((int)Offset));
            Offset += _BooleanTranscoder.Transcode(Value.IsTopLevelContractMark, Target.Slice((int)Offset));
            // Each nullable property is written only when non-null and then sets its own bit, so a
            // null one costs no bytes; the reader depends on these bits to know what follows.
            if (Value.Name is not null)
            {
                NullablesFlag |= ContractMarkComponentKeyNullableProperties.Name;
                Offset += _StringTranscoder.Transcode(Value.Name, Target.Slice((int)Offset));
            }
            if (Value.PrimaryContractMarkIDs is not null)
            {
                NullablesFlag |= ContractMarkComponentKeyNullableProperties.PrimaryContractMarkIDs;
                Offset += _GuidCollectionTranscoder.Transcode(Value.PrimaryContractMarkIDs, Target.Slice((int)Offset));
            }
            if (Value.PrimaryContractMarkItemIDs is not null)
            {
                NullablesFlag |= ContractMarkComponentKeyNullableProperties.PrimaryContractMarkItemIDs;
                Offset += _GuidCollectionTranscoder.Transcode(Value.PrimaryContractMarkItemIDs, Target.Slice((int)Offset));
            }

            // Written last because its bits depend on which properties were present, and placed in
            // the first bytes, where both readers look for it.
            _FlagTranscoder.Transcode(NullablesFlag, Target.Slice(0, _NullablesFlagByteLength));
            // The end offset equals the flag bytes plus everything written after them, the same
            // total _EvalBytesToWrite gives for this value.
            return Offset;
        }

        internal static ulong _EvalBytesToWrite(IContractMarkComponentKey Value)
        {
            // Starts from the all-null size and adds each present property's own encoded size,
            // mirroring the writer's branches.
            ulong TotalLength = _MinByteLength;
            if (Value.Name is not null)
                TotalLength += _StringTranscoder.EvalBytesToWrite(Value.Name);
            if (Value.PrimaryContractMarkIDs is not null)
                TotalLength += _GuidCollectionTranscoder.EvalBytesToWrite(Value.PrimaryContractMarkIDs);
            if (Value.PrimaryContractMarkItemIDs is not null)
                TotalLength += _GuidCollectionTranscoder.EvalBytesToWrite(Value.PrimaryContractMarkItemIDs);

            return TotalLength;
        }

        #endregion


        #region API

        /// <inheritdoc/> 
        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value)
        {
            // Offset begins at the number of bytes the flag took.
            var (Flag, Offset) = _FlagTranscoder.Transcode(Value);
            // A None flag means nothing follows the fixed fields, so the size is the minimum.
            // Otherwise the fixed 17 bytes are skipped and each flagged property is measured in
            // write order. Example: a flag with only Name set gives flag bytes + 17 + the string's
            // encoded length.
            if (Flag is not ContractMarkComponentKeyNullableProperties.None)
            {
                Offset += _NonNullablesByteLength;
                if (Flag.HasFlag(ContractMarkComponentKeyNullableProperties.Name))
                    Offset += _StringTranscoder.EvalBytesToRead(Value.Slice((int)Offset));
                if (Flag.HasFlag(ContractMarkComponentKeyNullableProperties.PrimaryContractMarkIDs))
                    Offset += _GuidCollectionTranscoder.EvalBytesToRead(Value.Slice((int)Offset));
                if (Flag.HasFlag(ContractMarkComponentKeyNullableProperties.PrimaryContractMarkItemIDs))
                    Offset += _GuidCollectionTranscoder.EvalBytesToRead(Value.Slice((int)Offset));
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
            // The null check runs before the type test; a value of any other type goes to
            // ThrowHelper with the invalid-cast target instead of returning a size.
            if (ThrowHelper.AssertArgumentNotNull(Value) is IContractMarkComponentKey ek)
                return _EvalBytesToWrite(ek);
            else
                return ThrowHelper.Throw(ExceptionTypeTarget.InvalidCast,
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.Invalid_WrongType, Value.GetType()));
        }

        #endregion


        #region IByteTranscoder<IContractMarkComponentKey>      

        /// <inheritdoc/> 
        public byte[] Transcode(
            [NotNull] IContractMarkComponentKey Value)
                => _Transcode(Value);

        /// <inheritdoc/> 
        public ulong Transcode(
            [NotNull] IContractMarkComponentKey Value, 
            [NotNull] Span<byte> Target)
                => _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target)
                    .Slice(0, (int)_EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value))));

        /// <inheritdoc/> 
        (IContractMarkComponentKey, ulong) IByteTranscoder<IContractMarkComponentKey>.Transcode(
            [NotNull] ReadOnlySpan<byte> Value)
        {
            // Reuses the concrete decoder; its ContractMarkComponentKey tuple converts to the
            // interface-typed tuple.
            return Transcode(Value);
        }
        #endregion


        #region IByteTranscoder<ContractMarkComponentKey>

        /// <inheritdoc/> 
        public byte[] Transcode(
            [NotNull] ContractMarkComponentKey Value)
                => _Transcode(Value);

        /// <inheritdoc/> 
        public ulong Transcode(
            [NotNull] ContractMarkComponentKey Value,
            [NotNull] Span<byte> Target)
                => _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target)
                    .Slice(0, (int)_EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value))));

        /// <inheritdoc/> 
        public (ContractMarkComponentKey Value, ulong BytesRead) Transcode(
            ReadOnlySpan<byte> Value)
        {
            // The flag is read first and Offset starts just past it, matching where the writer put
            // the fixed fields.
            var (Flag, Offset) = _FlagTranscoder.Transcode(Value);

            // These two fields are read whatever the flag says, since the writer always emits
            // them.
            Guid AttributesID = _FromBytes(_GuidTranscoder, Value, ref Offset);
            bool IsTopLevelContractMark = _FromBytes(_BooleanTranscoder, Value, ref Offset);
            string? Name = null;
            HashSet<Guid>? PrimaryContractMarkIDs = null;
            HashSet<Guid>? PrimaryContractMarkItemIDs = null;

            // Flagged properties are read in the writer's order; an absent one consumes no bytes,
            // so the next one decodes from the current offset.
            if (Flag is not ContractMarkComponentKeyNullableProperties.None)
            {
                Name = Flag.HasFlag(ContractMarkComponentKeyNullableProperties.Name)
                    ? _FromBytes(_StringTranscoder, Value, ref Offset)
                    : null;
                // The decoded collections are copied into new HashSet instances, so duplicate
                // Guids collapse to one entry.
                PrimaryContractMarkIDs = Flag.HasFlag(ContractMarkComponentKeyNullableProperties.PrimaryContractMarkIDs)
                    ? new(_FromBytes(_GuidCollectionTranscoder, Value, ref Offset))
                    : null;
                PrimaryContractMarkItemIDs = Flag.HasFlag(ContractMarkComponentKeyNullableProperties.PrimaryContractMarkItemIDs)
                    ? new(_FromBytes(_GuidCollectionTranscoder, Value, ref Offset))
                    : null;
            }

            // Returns the key together with the total bytes consumed, so a caller decoding several
            // values from one span can advance past this one.
            return (new(Name, AttributesID, IsTopLevelContractMark)
            {
                PrimaryContractMarkIDs = PrimaryContractMarkIDs,
                PrimaryContractMarkItemIDs = PrimaryContractMarkItemIDs,
            }, Offset);
        }

        #endregion
    }
}
