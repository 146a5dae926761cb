/*
 * Encodes a vertex with an optional position and an optional normal as a flag header, followed by
 * only the coordinates that are present: position first, then normal. TCoordinate is dispatched by
 * its type name to the 2D or 3D coordinate layout, and that name also fixes the per-coordinate
 * length, computed once per closed generic type. Writers fill in the coordinates first and then
 * write the flags into the start of the target. Readers decode the flags, then read coordinates in
 * the same order while advancing one shared offset. Every length query goes through the same
 * flags-to-size table, so buffers are sized exactly.
 */
using RensazaCommon.Extensions.System;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaGeometry.Factories;
using RensazaGeometry.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.RensazaGeometry.Enums;
using LanlaZa.Transcoders.System;
using System;
using System.Runtime.CompilerServices;

namespace LanlaZa.Transcoders.RensazaGeometry
{
    internal sealed class IReadOnlyVertexTranscoder<TCoordinate> : IByteTranscoder<IReadOnlyVertex<TCoordinate>>
        where TCoordinate : IReadOnlyCoordinate
    {
        /// <summary>
        /// Dispatch compares this simple name with interface names, so a TCoordinate that is a
        /// class or struct with another name takes the default branches.
        /// </summary>
        private static readonly String _IReadOnlyCoordinateTypeName = typeof(TCoordinate).Name;
        private static readonly IByteTranscoder<VertexNullableProperties> _FlagTranscoder = new EnumTranscoder<VertexNullableProperties>();

        /// <summary>
        /// Evaluated during static initialization, so an unsupported TCoordinate name throws there
        /// and the closed generic type fails on first use.
        /// </summary>
        internal static readonly Byte _CoordinatesByteLength = _GetCoordinatesByteLength();
        internal static readonly Byte _HeaderByteLength = EnumTranscoder<VertexNullableProperties>._ByteLength;
        private static readonly Byte _SingleByteLength = SingleTranscoder._ByteLength;
        private static readonly Byte _RelCoordinateXOffset = 0;
        private static readonly Byte _RelCoordinateYOffset = _SingleByteLength;
        /// <summary>
        /// Inside a coordinate block, X, Y and Z sit one Single apart, so Z starts at twice the
        /// Single length.
        /// </summary>
        private static readonly Byte _RelCoordinateZOffset = (Byte)(_SingleByteLength * 2);

        private static Byte _GetCoordinatesByteLength()
        {
            return _IReadOnlyCoordinateTypeName switch
            {
                nameof(IReadOnlyCoordinate) => SingleTranscoder._ByteLength,
                nameof(IReadOnlyCoordinate2D) => IReadOnlyCoordinate2DTranscoder._ByteLength,
                nameof(IReadOnlyCoordinate3D) => IReadOnlyCoordinate3DTranscoder._ByteLength,
                _ => ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperation, ThrowHelper.GetMessage(ExceptionMessageTemplate.ValueNotSupported, _IReadOnlyCoordinateTypeName), nameof(_GetCoordinatesByteLength))
            };
        }
        /// <summary>
        /// Gives the payload length after the header: one coordinate for Position or Normal alone,
        /// two for All, and zero for None. Any other flag value throws InvalidOperation.
        /// </summary>
        internal static Int32 _GetVertexByteLengthWith(VertexNullableProperties AvailableProperties)
        {
            return AvailableProperties switch
            {
                VertexNullableProperties.None => 0,
                VertexNullableProperties.All => _CoordinatesByteLength + _CoordinatesByteLength,
                VertexNullableProperties.Normal => _CoordinatesByteLength,
                VertexNullableProperties.Position => _CoordinatesByteLength,
                _ => ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperation, ThrowHelper.GetMessage(ExceptionMessageTemplate.ValueNotSupported, AvailableProperties), nameof(_GetVertexByteLengthWith))
            };
        }
        internal static UInt64 _TranscodeCoordinate(
            TCoordinate Coordinate,
            Span<Byte> Target
        )
        {
            // Only the 2D and 3D names have a writer here; any other name throws NotSupported.
            return _IReadOnlyCoordinateTypeName switch
            {
                nameof(IReadOnlyCoordinate2D) => IReadOnlyCoordinate2DTranscoder._Transcode((IReadOnlyCoordinate2D)(Object)Coordinate, Target),
                nameof(IReadOnlyCoordinate3D) => IReadOnlyCoordinate3DTranscoder._Transcode((IReadOnlyCoordinate3D)(Object)Coordinate, Target),
                _ => ThrowHelper.Throw(ExceptionTypeTarget.NotSupported, ThrowHelper.GetMessage(ExceptionMessageTemplate.ArgumentTypeNameNotSupported, typeof(TCoordinate)), nameof(_TranscodeCoordinate))
            };
        }
        internal static UInt64 _Transcode(
            IReadOnlyVertex<TCoordinate> Value,
            Span<Byte> Target
        )
        {
            VertexNullableProperties AvailableProperties = VertexNullableProperties.None;
            // Coordinates start right after the header, whose bytes are filled last, once the
            // flags are known.
            UInt64 Offset = _HeaderByteLength;

            if (Value.Position is not null)
            {
                AvailableProperties |= VertexNullableProperties.Position;
                // Position is written before Normal, and the reader depends on this order. With
                // both present, Position starts at the header length and Normal one coordinate
                // later, and Offset ends at the full vertex length.
                Offset += _TranscodeCoordinate(Coordinate: Value.Position, Target: Target.Slice(start: (Int32)Offset));
            }
            if (Value.Normal is not null)
            {
                AvailableProperties |= VertexNullableProperties.Normal;
                Offset += _TranscodeCoordinate(Coordinate: Value.Normal, Target: Target.Slice(start: (Int32)Offset));
            }

            // Flags are written last, at the start of Target, so one pass can both collect them
            // and place the coordinates.
            _FlagTranscoder.Transcode(Value: AvailableProperties, Target: Target);

            // The total number of bytes written, header included.
            return Offset;
        }
        internal static UInt64 _EvalBytesToWrite(
            IReadOnlyVertex<TCoordinate> Vertex
        )
        {
            VertexNullableProperties AvailableProperties = VertexNullableProperties.None;

            if (Vertex.Position is not null)
            {
                AvailableProperties |= VertexNullableProperties.Position;
            }
            if (Vertex.Normal is not null)
            {
                AvailableProperties |= VertexNullableProperties.Normal;
            }

            // For example, a vertex with only Position needs the header plus one coordinate, and a
            // vertex with neither needs just the header.
            return (UInt64)(_HeaderByteLength + _GetVertexByteLengthWith(AvailableProperties));
        }
        internal static TCoordinate _ReadCoordinate(
            ReadOnlySpan<Byte> Value,
            ref UInt64 Offset
        )
        {
            // The caller's offset moves forward by a whole coordinate before decoding, so
            // consecutive calls chain through it. The local copy keeps this coordinate's start for
            // the slices.
            Int32 UseOffset = (Int32)Offset;
            Offset += _CoordinatesByteLength;

            switch (_IReadOnlyCoordinateTypeName)
            {
                case nameof(IReadOnlyCoordinate2D):
                    {
                        IReadOnlyCoordinate2D Result = Geometry.GetReadOnlyCoordinate2D(SingleTranscoder._Transcode(Value.Slice(start: UseOffset + _RelCoordinateXOffset)).Item1, SingleTranscoder._Transcode(Value.Slice(start: UseOffset + _RelCoordinateYOffset)).Item1);
                        // Unsafe.As reinterprets the reference with no runtime check. This branch
                        // runs only when TCoordinate carries the 2D interface's name.
                        return Unsafe.As<IReadOnlyCoordinate2D, TCoordinate>(ref Result);
                    }
                case nameof(IReadOnlyCoordinate3D):
                    {
                        IReadOnlyCoordinate3D Result = Geometry.GetReadOnlyCoordinate3D(SingleTranscoder._Transcode(Value.Slice(start: UseOffset + _RelCoordinateXOffset)).Item1, SingleTranscoder._Transcode(Value.Slice(start: UseOffset + _RelCoordinateYOffset)).Item1, SingleTranscoder._Transcode(Value.Slice(start: UseOffset + _RelCoordinateZOffset)).Item1);
                        // Same reinterpretation as above, reached only for the 3D interface name.
                        return Unsafe.As<IReadOnlyCoordinate3D, TCoordinate>(ref Result);
                    }
                default:
                    return ThrowHelper.Throw(ExceptionTypeTarget.NotSupported, ThrowHelper.GetMessage(ExceptionMessageTemplate.ArgumentTypeNameNotSupported, typeof(TCoordinate)), nameof(Transcode));
            }
        }

        public UInt64 EvalBytesToRead(
            ReadOnlySpan<Byte> Value
        )
        {
            // The total comes from the flag header alone, so only the header bytes must be
            // present. An unknown flag value throws in the length table.
            return (UInt64)(_HeaderByteLength + _GetVertexByteLengthWith(_FlagTranscoder.Transcode(Value).Item1));
        }
        public UInt64 EvalBytesToWrite(
            Object Value
        )
        {
            if (Value.AssertArgumentNotNull(null, nameof(EvalBytesToWrite)) is IReadOnlyVertex<TCoordinate> Vertex)
            {
                return _EvalBytesToWrite(Vertex);
            }

            return ThrowHelper.Throw(ExceptionTypeTarget.NotSupported, ThrowHelper.GetMessage(ExceptionMessageTemplate.ArgumentTypeNameNotSupported, Value.GetType()), nameof(EvalBytesToWrite));
        }
        public Byte[] Transcode(
            IReadOnlyVertex<TCoordinate> Value
        )
        {
            // The array is sized from this vertex's own null pattern, so the write fills it
            // exactly.
            Byte[] Target = new Byte[_EvalBytesToWrite(Value.AssertArgumentNotNull(null, nameof(Transcode)))];
            _Transcode(Value, Target);

            return Target;
        }
        public UInt64 Transcode(
            IReadOnlyVertex<TCoordinate> Value,
            Span<Byte> Target
        )
        {
            // Target is cut to the exact vertex length, so a too-short target fails in Slice
            // before writing, and a longer one keeps its tail untouched.
            return _Transcode(Value: Value.AssertArgumentNotNull(null, nameof(Transcode)), Target: Target.AssertArgumentNotNull(null, nameof(Transcode)).Slice(start: 0, length: (Int32)_EvalBytesToWrite(Value)));
        }
        public (IReadOnlyVertex<TCoordinate>, UInt64) Transcode(
            ReadOnlySpan<Byte> Value
        )
        {
            // The input length is checked against the range from a bare header up to a vertex
            // carrying both coordinates.
            _ = Value.AssertArgumentNotNull(null, nameof(Transcode)).Length.CheckRangeThrow(minimum: _HeaderByteLength, maximum: _HeaderByteLength + _GetVertexByteLengthWith(VertexNullableProperties.All));
            // Offset starts at the header size reported by the flag transcoder, and each
            // coordinate read advances it.
            var (AvailableProperties, Offset) = _FlagTranscoder.Transcode(Value);

            // Absent properties stay default. The read order matches the writer, so the returned
            // offset counts only the bytes actually consumed.
            TCoordinate? Position = AvailableProperties.HasFlag(VertexNullableProperties.Position) ? _ReadCoordinate(Value, ref Offset) : default;
            TCoordinate? Normal = AvailableProperties.HasFlag(VertexNullableProperties.Normal) ? _ReadCoordinate(Value, ref Offset) : default;
            return (Geometry.GetReadOnlyVertex(Position, Normal), Offset);
        }
    }
}
