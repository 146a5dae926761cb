/*
 * Serializes a map from component keys to Guid-indexed section markers into a fixed-stride binary
 * layout and reads it back. A header holds the total byte length and the key section's byte length
 * as two UInt32 values. The key section follows, with one record per key holding the key and its
 * marker count, and then a data section with one Guid and marker pair per entry, grouped in the
 * same key order. _EvalBytesToWrite computes the size that the write path allocates and stores in
 * the header, and EvalBytesToRead returns that stored length. Both map interfaces share one
 * generic writer and one reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using LanlaZa.Rensaza;
using LanlaZa.Rensaza.Enums;
using LanlaZa.Rensaza.Interfaces;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;
using LanlaZa.Transcoders.RensazaCommon.ObjectModel.Memory;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using Int32Transcoder = LanlaZa.Transcoders.System.Int32Transcoder;
using RensazaCommon.Extensions.System;


namespace LanlaZa.Transcoders.Rensaza
{
    internal sealed class RensazaComponentMapTranscoder
        : IByteTranscoder<IRensazaComponentMap>, IByteTranscoder<IReadOnlyRensazaComponentMap>
    {
        private const byte _GuidByteLength = GuidTranscoder._ByteLength;
        private const byte _ComponentKeyByteLength = 1;
        /// <summary>
        /// Each key record is the one-byte key followed by an Int32 marker count, five bytes in
        /// all.
        /// </summary>
        private const byte _ComponentKeyDataByteLength = _ComponentKeyByteLength + sizeof(Int32);
        /// <summary>
        /// Every Guid and marker pair occupies this fixed stride in the data section, so the offset
        /// of any pair follows from the counts alone.
        /// </summary>
        private const byte _ComponentMarkerPairByteLength = 32;


        private const byte _ComponentKeysByteLengthOffset = sizeof(UInt32);

        private const byte _HeaderByteLength =
            _ComponentKeysByteLengthOffset + sizeof(UInt32); // byte length (UInt32) + total component keys byte length (UInt32)

        private static readonly IByteTranscoder<RensazaComponentKey>
            _ComponentKeyTranscoder = new EnumTranscoder<RensazaComponentKey>();

        private static readonly IByteTranscoder<uint>
            _UInt32Transcoder = Factories.Transcoder.GetUInt32Transcoder();


        [StructLayout(LayoutKind.Auto)]
        private struct ReadCounters
        {
            /// <summary>
            /// InstanceBytesRead holds the byte count of the most recent field read, and BytesRead
            /// holds the running total.
            /// </summary>
            public ulong InstanceBytesRead, BytesRead;
        }

        /// <summary>
        /// Unpacks a transcoder result, records its byte count and adds it to the total, then
        /// returns only the decoded value so reads can be written inline.
        /// </summary>
        private static T _SetBytesRead<T>((T Value, ulong ByteCount) TranscoderResult, ref ReadCounters Counters)
        {
            var (Value, InstanceBytesRead) = TranscoderResult;
            Counters.InstanceBytesRead = InstanceBytesRead;
            Counters.BytesRead += Counters.InstanceBytesRead;

            return Value;
        }


        private static ulong _Transcode<TTorsalixComponentMap>(
            TTorsalixComponentMap Value,
            Span<byte> Target)
            where TTorsalixComponentMap : IReadOnlyRensazaComponentMap
        {
            // Computed before writing so the same value goes into the header; for example, two
            // keys holding three markers and none give 8 + 2 × 5 + 3 × 32 = 114 bytes.
            var byteLength = _EvalBytesToWrite<TTorsalixComponentMap>(Value);

            var scKeys = Value.Keys;
            var scKeysByteLength = ( uint ) (_ComponentKeyDataByteLength * scKeys.Count);

            UInt32Transcoder._Transcode(byteLength, Target);
            UInt32Transcoder._Transcode(scKeysByteLength, Target.Slice(_ComponentKeysByteLengthOffset));


            // An empty map writes only the header, with a key section length of zero.
            if (scKeys.Count > 0)
            {
                // Two cursors advance together: scKeyOffset walks the key records, and
                // cmDataOffset walks the data section, which starts right after the last key
                // record.
                int scKeyOffset = _HeaderByteLength;
                var cmDataOffset = _HeaderByteLength + ( int ) scKeysByteLength;

                foreach (var key in scKeys)
                {
                    // The count written for a key must equal the number of pairs written after it,
                    // because the reader uses that count to step through the data section.
                    var componentMarkers = Value[key];

                    _ComponentKeyTranscoder.Transcode(key, Target.Slice(scKeyOffset));
                    Int32Transcoder._Transcode(componentMarkers.Count, Target.Slice(scKeyOffset + _ComponentKeyByteLength));

                    foreach (var cm in componentMarkers)
                    {
                        // The Guid goes into a slice of exactly its length, and the marker is
                        // written immediately after it within the same pair.
                        GuidTranscoder._Transcode(cm.Key, Target.Slice(cmDataOffset, _GuidByteLength));
                        Int64ISectionMarkerTranscoder._Transcode(cm.Value, Target.Slice(cmDataOffset + _GuidByteLength));
                        cmDataOffset += _ComponentMarkerPairByteLength;
                    }

                    scKeyOffset += _ComponentKeyDataByteLength;
                }
            }

            return byteLength;
        }


        [return: NotNull]
        private static (IRensazaComponentMap Item1, ulong Item2) _Transcode([DisallowNull] ReadOnlySpan<byte> Value)
        {
            var counters = new ReadCounters();

            IRensazaComponentMap? returnValue = null;

            var (totalByteLength, bytesRead) = UInt32Transcoder._Transcode(Value);
            // counters.BytesRead starts as the sum of the byte counts reported for the two header
            // values.
            counters.BytesRead = bytesRead;

            (var scKeysByteLength, var keysBytesRead) = UInt32Transcoder._Transcode(Value.Slice(_ComponentKeysByteLengthOffset));
            counters.InstanceBytesRead = keysBytesRead;

            counters.BytesRead += counters.InstanceBytesRead;

            // A total no larger than the header means an empty map, so an empty
            // RensazaComponentMap is returned with only the header bytes counted.
            if (totalByteLength > _HeaderByteLength)
            {
                var dataMap = new Dictionary<RensazaComponentKey, Dictionary<Guid, ISectionMarker<long>>>();

                int scKeyOffset = _HeaderByteLength;
                int cmDataOffset = _HeaderByteLength + ( int ) scKeysByteLength;

                // The loop steps by the key record size until it covers the key section length
                // from the header, so the number of keys comes from that length rather than from a
                // stored count.
                for (uint i = 0; i < scKeysByteLength; i += _ComponentKeyDataByteLength)
                {
                    var scKey = _SetBytesRead(_ComponentKeyTranscoder.Transcode(Value.Slice(scKeyOffset)), ref counters);
                    var cmCount = _SetBytesRead(Int32Transcoder._Transcode(Value.Slice(scKeyOffset + _ComponentKeyByteLength)), ref counters);

                    var componentMarkers = new Dictionary<Guid, ISectionMarker<long>>();

                    for (int j = 0; j < cmCount; j++)
                    {
                        var cmGuid = _SetBytesRead(GuidTranscoder._Transcode(Value.Slice(cmDataOffset, _GuidByteLength)), ref counters);

                        var cmValue =
                            _SetBytesRead(
                                Int64ISectionMarkerTranscoder._Transcode(
                                    Value.Slice(cmDataOffset + _GuidByteLength)),
                                ref counters);

                        // The data cursor moves by the fixed pair stride, matching the writer.
                        cmDataOffset += _ComponentMarkerPairByteLength;

                        // Dictionary.Add throws on a Guid repeated under the same key, and
                        // likewise on a repeated key below.
                        componentMarkers.Add(cmGuid, cmValue);
                    }


                    dataMap.Add(scKey, componentMarkers);

                    scKeyOffset += _ComponentKeyDataByteLength;
                }

                returnValue = new RensazaComponentMap(dataMap);
            }

            // The returned count is the sum of the byte counts reported by the individual
            // transcoders.
            return
                (
                    returnValue ??
                    new RensazaComponentMap(),
                    counters.BytesRead);
        }


        private static uint _EvalBytesToWrite<TTorsalixComponentMap>
            (TTorsalixComponentMap Value)
            where TTorsalixComponentMap : IReadOnlyRensazaComponentMap
        {
            uint byteLength = _HeaderByteLength;

            var scKeys = Value.Keys;

            if (scKeys.Count > 0)
            {
                byteLength += ( uint ) (_ComponentKeyDataByteLength * scKeys.Count);

                foreach (var key in scKeys)
                {
                    // Each key adds its marker count times the pair stride; a key with no markers
                    // adds only its five-byte record, counted above.
                    byteLength += ( uint ) (Value[key].Count * _ComponentMarkerPairByteLength);
                }
            }

            return byteLength;
        }


        [return: NotNull]
        public ulong EvalBytesToRead([DisallowNull] ReadOnlySpan<byte> Value)
        {
            // Only the leading UInt32 is decoded, since the writer stores the full encoded length
            // there.
            return _UInt32Transcoder.Transcode(Value).Item1;
        }

        [return: NotNull]
        public ulong EvalBytesToWrite([DisallowNull] object Value)
        {
            // Any IReadOnlyRensazaComponentMap is accepted here, as both Transcode overloads
            // encode one; any other type throws.
            return
                ThrowHelper.AssertArgumentNotNull(Value)
                    is IReadOnlyRensazaComponentMap rensazaComponentMap
                ? _EvalBytesToWrite<IReadOnlyRensazaComponentMap>(rensazaComponentMap)
                : ThrowHelper.Throw(ExceptionTypeTarget.Argument,
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.UnsupportedType, Value.GetType()));
        }


        [return: NotNull]
        public byte[] Transcode(
            [DisallowNull] IRensazaComponentMap Value)
        {
            // The array is allocated at exactly the size the writer will store in the header.
            var target = new byte[ _EvalBytesToWrite< IRensazaComponentMap >( Value ) ];

            _Transcode< IRensazaComponentMap >( Value, target );

            return target;
        }


        /// <summary>
        /// Unlike the byte[] overload, Target is not trimmed; it must hold at least the encoded
        /// size, which is the value returned.
        /// </summary>
        public ulong Transcode(
            [DisallowNull] IRensazaComponentMap Value,
            [DisallowNull] Span<byte> Target) =>
            _Transcode( ThrowHelper.AssertArgumentNotNull( Value ),
                ThrowHelper.AssertArgumentNotNull( Target ) );


        [return: NotNull]
        public (IRensazaComponentMap Value, ulong BytesRead) Transcode(
            [DisallowNull] ReadOnlySpan<byte> Value)
        {
            // The input length is checked against the header size before any header value is read.
            ThrowHelper.AssertArgumentNotNull(Value).Length.CheckRangeThrow(_HeaderByteLength);

            return _Transcode(Value);
        }


        [return: NotNull]
        public byte[] Transcode([DisallowNull] IReadOnlyRensazaComponentMap Value)
        {
            var target = new byte[ _EvalBytesToWrite< IReadOnlyRensazaComponentMap >( Value ) ];

            _Transcode< IReadOnlyRensazaComponentMap >( Value, target );

            return target;
        }

        [return: NotNull]
        public ulong Transcode(
            [DisallowNull] IReadOnlyRensazaComponentMap Value,
            [DisallowNull] Span<byte> Target) =>
            _Transcode(ThrowHelper.AssertArgumentNotNull(Value),
                ThrowHelper.AssertArgumentNotNull(Target));


        [return: NotNull]
        (IReadOnlyRensazaComponentMap Value, ulong BytesRead) IByteTranscoder<IReadOnlyRensazaComponentMap>.Transcode(
            [DisallowNull] ReadOnlySpan<byte> Value)
        {
            ThrowHelper.AssertArgumentNotNull(Value).Length.CheckRangeThrow(_HeaderByteLength);

            return _Transcode(Value);
        }
    }
}
