/*
 * Converts a three-component read-only coordinate to a fixed-length byte block and back, writing
 * X, Y and Z as consecutive Single values through SingleTranscoder. The static underscore methods
 * do the raw slicing. The public IByteTranscoder members check their arguments, cut the span to
 * _ByteLength, and then delegate to those static methods. Reads rebuild the coordinate through the
 * geometry factory and report the fixed byte count consumed.
 */
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaGeometry.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;
using System;
using RensazaGeometry.Factories;

namespace LanlaZa.Transcoders.RensazaGeometry
{
    internal sealed class IReadOnlyCoordinate3DTranscoder : IByteTranscoder<IReadOnlyCoordinate3D>
    {
        /// <summary>
        /// Total length is the 2D coordinate length plus one more Single for Z.
        /// </summary>
        internal const Byte _ByteLength = IReadOnlyCoordinate2DTranscoder._ByteLength + SingleTranscoder._ByteLength;
        internal const Byte _PlaneByteLength = SingleTranscoder._ByteLength;
        internal const Byte _XPlaneOffset = 0;
        internal const Byte _YPlaneOffset = 4;
        /// <summary>
        /// Z starts where the 2D part ends.
        /// </summary>
        internal static readonly Byte _ZPlaneOffset = IReadOnlyCoordinate2DTranscoder._ByteLength;

        internal static UInt64 _Transcode(
            IReadOnlyCoordinate3D Value,
            Span<Byte> Target
        )
        {
            // Each component gets its own one-Single slice: X at 0, Y one Single later, Z at
            // _ZPlaneOffset. Per-write results are discarded because the total is fixed.
            _ = SingleTranscoder._Transcode(Value: Value.X, Target: Target.Slice(start: 0, length: SingleTranscoder._ByteLength));
            _ = SingleTranscoder._Transcode(Value: Value.Y, Target: Target.Slice(start: SingleTranscoder._ByteLength, length: SingleTranscoder._ByteLength));
            _ = SingleTranscoder._Transcode(Value: Value.Z, Target: Target.Slice(start: _ZPlaneOffset, length: SingleTranscoder._ByteLength));

            return _ByteLength;
        }

        internal static (IReadOnlyCoordinate3D, UInt64) _Transcode(
            ReadOnlySpan<Byte> Value
        )
        {
            // Decodes the same three slices the writer used, in the same order, keeping only the
            // value from each (value, length) pair.
            var Result = Geometry.GetReadOnlyCoordinate3D(SingleTranscoder._Transcode(Value.Slice(start: 0, length: SingleTranscoder._ByteLength)).Item1, SingleTranscoder._Transcode(Value.Slice(start: SingleTranscoder._ByteLength, length: SingleTranscoder._ByteLength)).Item1, SingleTranscoder._Transcode(Value.Slice(start: _ZPlaneOffset, length: SingleTranscoder._ByteLength)).Item1);

            return (Result, _ByteLength);
        }

        internal static Byte _EvalBytesToRead()
        {
            return _ByteLength;
        }
        internal static UInt64 _EvalBytesToWrite()
        {
            return _ByteLength;
        }

        public UInt64 EvalBytesToRead(
            ReadOnlySpan<Byte> Value
        )
        {
            // Only a span that is too short is rejected. A longer span is accepted, and the answer
            // is always _ByteLength.
            if (Value.AssertArgumentNotNull(null, nameof(EvalBytesToRead)).Length < _ByteLength)
            {
                ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.ParameterMalformedByByteLength, nameof(Value)), nameof(EvalBytesToRead));
            }

            return _ByteLength;
        }
        public UInt64 EvalBytesToWrite(
            Object Value
        )
        {
            // Any other non-null type throws NotSupported.
            if (Value.AssertArgumentNotNull(null, nameof(EvalBytesToWrite)) is IReadOnlyCoordinate3D)
            {
                return _EvalBytesToWrite();
            }

            return ThrowHelper.Throw(ExceptionTypeTarget.NotSupported, ThrowHelper.GetMessage(ExceptionMessageTemplate.ArgumentTypeNameNotSupported, Value.GetType()), nameof(EvalBytesToWrite));
        }
        public Byte[] Transcode(
            IReadOnlyCoordinate3D Value
        )
        {
            Byte[] Target = new Byte[_ByteLength];
            Transcode(Value, Target);

            return Target;
        }
        public UInt64 Transcode(
            IReadOnlyCoordinate3D Value,
            Span<Byte> Target
        )
        {
            // Cutting the target to _ByteLength makes a too-short target fail in Slice before
            // anything is written, and leaves bytes past _ByteLength in a larger target untouched.
            return _Transcode(Value: Value.AssertArgumentNotNull(null, nameof(Transcode)), Target: Target.AssertArgumentNotNull(null, nameof(Transcode)).Slice(start: 0, length: _ByteLength));
        }
        public (IReadOnlyCoordinate3D, UInt64) Transcode(
            ReadOnlySpan<Byte> Value
        )
        {
            // Trailing bytes are ignored, and a span shorter than _ByteLength fails in Slice.
            return _Transcode(Value: Value.AssertArgumentNotNull(null, nameof(Transcode)).Slice(start: 0, length: _ByteLength));
        }
    }
}
