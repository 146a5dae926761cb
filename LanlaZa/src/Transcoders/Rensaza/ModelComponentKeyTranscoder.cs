/*
 * Encodes a model component key as a flags prefix, then its attributes Guid, then only those of
 * its name and its two Guid collections that are not null, and decodes that layout back into a
 * ModelComponentKey. Writing first sizes the buffer with _EvalBytesToWrite. _Transcode then fills
 * the fields after a reserved prefix and writes the flags into that prefix last, once it knows
 * which optional fields were present. Reading decodes the flags first and uses them to decide
 * which optional fields follow. The encoder, the size estimate, EvalBytesToRead and the decoder
 * must all visit the fields in the same order: attributes ID, name, primary contract mark IDs,
 * primary contract mark item IDs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LanlaZa.Factories;
using LanlaZa.Rensaza;
using LanlaZa.Rensaza.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.Rensaza.Enums;
using LanlaZa.Transcoders.System;
using RensazaCommon.Extensions.System;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;


namespace LanlaZa.Transcoders.Rensaza
{

    internal sealed class ModelComponentKeyTranscoder
        : IByteTranscoder<IModelComponentKey>, IByteTranscoder<ModelComponentKey>
    {
        private const byte _GuidByteLength = GuidTranscoder._ByteLength;

        private static readonly IByteTranscoder<ModelComponentKeyNullableProperties> _FlagTranscoder
            = new EnumTranscoder<ModelComponentKeyNullableProperties>();

        private static readonly byte _NullablesFlagByteLength
            = EnumTranscoder<ModelComponentKeyNullableProperties>._ByteLength;

        /// <summary>
        /// The size of a key whose optional fields are all null: just the flags prefix and the
        /// attributes Guid.
        /// </summary>
        private static readonly byte _MinByteLength = ( byte ) (_NullablesFlagByteLength + _GuidByteLength);

        private static readonly IByteTranscoder<string>
            _StringTranscoder = Transcoder.GetStringTranscoder();

        private static readonly IByteTranscoder<IReadOnlyCollection<Guid>>
            _GuidCollectionTranscoder = Transcoder.GetGuidCollectionTranscoder();

        private static readonly IByteTranscoder<Guid> _GuidTranscoder = Transcoder.GetGuidTranscoder();


        /// <summary>
        /// Decodes one field starting at Offset and advances Offset by the byte count the
        /// transcoder reports, so successive calls read consecutive fields; Offset is cast to int
        /// for slicing.
        /// </summary>
        internal static T _Transcode<T>(
            IByteTranscoder<T> Transcoder, ReadOnlySpan<byte> Value, ref ulong Offset)
        {
            (var instance, var bytesRead) = Transcoder.Transcode(Value.Slice(( int ) Offset));

            Offset += bytesRead;
            return instance;
        }


        private static byte[] _Transcode(
            [DisallowNull] IModelComponentKey Value)
        {
            // Allocating exactly the computed size lets the span overload fill the array with no
            // slack.
            var target = new byte[_EvalBytesToWrite(Value)];

            _Transcode(Value, target);

            return target;
        }

        internal static ulong _Transcode(
            [DisallowNull] IModelComponentKey Value,
            [DisallowNull] Span<byte> Target)
        {
            // Starts past the flags prefix, because the flags are not known until every optional
            // field has been checked; the prefix is filled in at the end.
            ulong bytesWritten = _NullablesFlagByteLength;
            var flags = ModelComponentKeyNullableProperties.None;

            bytesWritten +=
                _GuidTranscoder.Transcode(Value.AttributesID,
                    Target.Slice(( int ) bytesWritten));

            // Each present optional field sets its flag bit and is appended right after the
            // previous one. A null field writes nothing and leaves its bit clear, so the decoder
            // can tell null from empty, since an empty name still sets its flag.
            if (Value.Name != null)
            {
                flags |= ModelComponentKeyNullableProperties.Name;
                bytesWritten += _StringTranscoder.Transcode(Value.Name, Target.Slice(( int ) bytesWritten));
            }

            if (Value.PrimaryContractMarkIDs != null)
            {
                flags |= ModelComponentKeyNullableProperties.PrimaryContractMarkIDs;
                bytesWritten += _GuidCollectionTranscoder.Transcode(Value.PrimaryContractMarkIDs,
                    Target.Slice(( int ) bytesWritten));
            }

            if (Value.PrimaryContractMarkItemIDs != null)
            {
                flags |= ModelComponentKeyNullableProperties.PrimaryContractMarkItemIDs;
                bytesWritten += _GuidCollectionTranscoder.Transcode(Value.PrimaryContractMarkItemIDs,
                    Target.Slice(( int ) bytesWritten));
            }

            // Writes the accumulated flags into the reserved prefix; when every optional field is
            // null this writes None.
            _FlagTranscoder.Transcode(flags, Target.Slice(0, _NullablesFlagByteLength));

            return bytesWritten;
        }


        /// <summary>
        /// Mirrors the null checks in _Transcode so the size matches what is written; for example,
        /// a key with only a name needs _MinByteLength plus the string transcoder's size for that
        /// name.
        /// </summary>
        internal static ulong _EvalBytesToWrite(IModelComponentKey Value)
        {
            ulong size = _MinByteLength;

            if (Value.Name != null)
            {
                size += _StringTranscoder.EvalBytesToWrite(Value.Name);
            }

            if (Value.PrimaryContractMarkIDs != null)
            {
                size += _GuidCollectionTranscoder.EvalBytesToWrite(Value.PrimaryContractMarkIDs);
            }

            if (Value.PrimaryContractMarkItemIDs != null)
            {
                size += _GuidCollectionTranscoder.EvalBytesToWrite(Value.PrimaryContractMarkItemIDs);
            }

            return size;
        }


        [return: NotNull]
        public ulong EvalBytesToRead([DisallowNull] ReadOnlySpan<byte> Value)
        {
            // Only the flags and the lengths reported by the nested transcoders are read; no field
            // values are built.
            var (flags, bytesRead) = _FlagTranscoder.Transcode(Value);

            // With no flags set the record is just the prefix and the Guid, so _MinByteLength is
            // returned directly. Otherwise the Guid length is added to the flag bytes read, and
            // each flagged field is measured at the running offset.
            if (flags != 0)
            {
                bytesRead += _GuidByteLength;

                if (flags.HasFlag(ModelComponentKeyNullableProperties.Name))
                {
                    bytesRead += _StringTranscoder.EvalBytesToRead(Value.Slice(( int ) bytesRead));
                }

                if (flags.HasFlag(ModelComponentKeyNullableProperties.PrimaryContractMarkIDs))
                {
                    bytesRead += _GuidCollectionTranscoder.EvalBytesToRead(Value.Slice(( int ) bytesRead));
                }

                if (flags.HasFlag(ModelComponentKeyNullableProperties.PrimaryContractMarkItemIDs))
                {
                    bytesRead += _GuidCollectionTranscoder.EvalBytesToRead(Value.Slice(( int ) bytesRead));
                }

                return bytesRead;
            }

            return _MinByteLength;
        }


        [return: NotNull]
        public ulong EvalBytesToWrite([DisallowNull] object Value)
        {
            // Accepts any IModelComponentKey, including ModelComponentKey; anything else raises an
            // argument exception built from the unsupported type.
            return
                ThrowHelper.AssertArgumentNotNull(Value)
                    is IModelComponentKey typedObject
                ? _EvalBytesToWrite(typedObject)
                : ThrowHelper.Throw(ExceptionTypeTarget.Argument,
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.UnsupportedType, Value.GetType()));
        }


        [return: NotNull]
        public byte[] Transcode(
            [DisallowNull] IModelComponentKey Value) =>
            _Transcode(Value);


        /// <summary>
        /// Target is cut to exactly the encoded size first, so a span shorter than that fails at
        /// the slice before anything is written, and bytes beyond that size are left untouched.
        /// </summary>
        [return: NotNull]
        public ulong Transcode(
            [DisallowNull] IModelComponentKey Value,
            [DisallowNull] Span<byte> Target) =>
            _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target).Slice(0, ( int ) _EvalBytesToWrite(
                ThrowHelper.AssertArgumentNotNull(Value))));


        [return: NotNull]
        (IModelComponentKey Value, ulong BytesRead) IByteTranscoder<IModelComponentKey>.Transcode(
            [DisallowNull] ReadOnlySpan<byte> Value)
        {
            // Delegates to the concrete decoder; its ModelComponentKey tuple converts to the
            // interface-typed tuple.
            return Transcode(Value);
        }


        [return: NotNull]
        public byte[] Transcode(
            [DisallowNull] ModelComponentKey Value) =>
            _Transcode(Value);


        [return: NotNull]
        public ulong Transcode(
            [DisallowNull] ModelComponentKey Value,
            [DisallowNull] Span<byte> Target) =>
            _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target).Slice(0, ( int ) _EvalBytesToWrite(
                ThrowHelper.AssertArgumentNotNull(Value))));


        [return: NotNull]
        public (ModelComponentKey Value, ulong BytesRead) Transcode(
            [DisallowNull] ReadOnlySpan<byte> Value)
        {
            // bytesRead starts at the flag byte count and serves as the running offset for every
            // field that follows.
            var (flags, bytesRead) = _FlagTranscoder.Transcode(Value);

            // The attributes Guid is read regardless of flags, because the writer always emits it.
            var attributesID =
                _Transcode(
                    _GuidTranscoder,
                    Value,
                    ref bytesRead);
            string? name = null;
            HashSet<Guid>? primaryMarkIDs = null;
            HashSet<Guid>? primaryMarkItemIDs = null;

            // Optional fields are read in the order they were written, each only when its flag is
            // set; wrapping the decoded collections in HashSet<Guid> collapses any duplicate
            // Guids.
            if (flags != 0)
            {
                name =
                    flags.HasFlag(ModelComponentKeyNullableProperties.Name)
                        ? _Transcode(
                            _StringTranscoder,
                            Value, ref bytesRead)
                        : null;
                primaryMarkIDs =
                    flags.HasFlag(ModelComponentKeyNullableProperties.PrimaryContractMarkIDs)
                        ? new HashSet<Guid>(
                            _Transcode(_GuidCollectionTranscoder, Value, ref bytesRead))
                        : null;
                primaryMarkItemIDs =
                    flags.HasFlag(ModelComponentKeyNullableProperties.PrimaryContractMarkItemIDs)
                        ? new HashSet<Guid>(
                            _Transcode(_GuidCollectionTranscoder, Value, ref bytesRead))
                        : null;
            }

            // The byte count returned is the final offset, so a caller can locate whatever follows
            // this record.
            return
                (
                    new ModelComponentKey(name, attributesID)
                    {
                        PrimaryContractMarkIDs = primaryMarkIDs, PrimaryContractMarkItemIDs = primaryMarkItemIDs
                    },
                    bytesRead);
        }
    }
}
