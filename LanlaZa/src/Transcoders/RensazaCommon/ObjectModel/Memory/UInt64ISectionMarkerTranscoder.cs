/*
 * Writes and reads a section marker as a fixed 16 bytes: the position as an 8-byte unsigned
 * integer followed by the length as another, both through the UInt64 transcoder. The public
 * methods check their arguments and cut spans to those 16 bytes before calling the internal static
 * routines, so the size never depends on the values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using LanlaZa.Transcoders.Interfaces;

using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

namespace LanlaZa.Transcoders.RensazaCommon.ObjectModel.Memory
{
    internal sealed class UInt64ISectionMarkerTranscoder : IByteTranscoder<ISectionMarker<ulong>>
    {
        #region INTERNALS

        /// <summary>
        /// 8 + 8 = 16; every read and write of a marker uses exactly this many bytes.
        /// </summary>
        internal const byte _ByteLength = _DataSegmentMarkerSize + _DataSegmentMarkerSize;
        private const ushort _DataSegmentMarkerSize = sizeof(ulong);

        /// <summary>
        /// Returns the sum of the bytes each part reports written; the position starts at byte 0
        /// and the length at byte 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static ulong _Transcode(ISectionMarker<ulong> Value, Span<byte> Target) =>

            ((ulong)0) +
            System.UInt64Transcoder._Transcode(Value.Position, Target) +
            System.UInt64Transcoder._Transcode(Value.Length, Target.Slice(_DataSegmentMarkerSize));


        /// <summary>
        /// The running count is carried through both reads, so the result reports the bytes
        /// consumed by position and length together.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static (ISectionMarker<ulong>, ulong) _Transcode(ReadOnlySpan<byte> Value)
        {
            ulong position, length, bytesTranscoded = 0;

            
            // position
            (position, bytesTranscoded) = Utilities.TrackTranscodeBytes(
                System.UInt64Transcoder._Transcode(Value),
                bytesTranscoded);


            // length
            (length, bytesTranscoded) = Utilities.TrackTranscodeBytes(
                System.UInt64Transcoder._Transcode(Value.Slice(_DataSegmentMarkerSize)),
                bytesTranscoded);


            return (
                new UInt64SectionMarker(position, length),
                bytesTranscoded);
        }



        //SHARED

        internal static ulong _EvalBytesToWrite() =>

            _ByteLength;

        #endregion

        #region IByteTranscoder

        /// <summary>
        /// The input is not inspected, because a marker always needs the same 16 bytes.
        /// </summary>
        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) =>

            _ByteLength;


        public ulong EvalBytesToWrite([NotNull] object Value)
        {
            ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));

            // Only ISectionMarker<ulong> is accepted, since the fixed length applies to nothing
            // else.
            if (!(Value is ISectionMarker<ulong>))
            {
                ThrowHelper.Throw(
                    ExceptionTypeTarget.Argument,
                    ThrowHelper.GetMessage(
                        ExceptionMessageTemplate.ArgumentPropertyValueOutOfRange,
                        Value.GetType()),
                    nameof(EvalBytesToWrite));
            }


            return _EvalBytesToWrite();
        }


        public byte[] Transcode(
            [NotNull] ISectionMarker<ulong> Value)
        {
            var bytes = new byte[_ByteLength];

            Transcode(Value, bytes);

            return bytes;
        }


        public ulong Transcode(
            [NotNull] ISectionMarker<ulong> Value,
            [NotNull] Span<byte> Target)
        {
            ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode));
            ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode));

            // Slicing to 16 bytes throws if Target is shorter, before anything is written.
            return _Transcode(
                Value,
                Target.Slice(0, _ByteLength));
        }


        public (ISectionMarker<ulong> Value, ulong BytesRead) Transcode(
            [NotNull] ReadOnlySpan<byte> Value)
        {
            ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode));

            // Bytes past the first 16 are ignored, and a shorter span makes the slice throw.
            return _Transcode(Value.Slice(0, _ByteLength));
        }

        #endregion
    }
}
