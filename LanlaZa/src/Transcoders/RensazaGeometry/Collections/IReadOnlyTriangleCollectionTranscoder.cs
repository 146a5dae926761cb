/*
 * Encodes and decodes triangle collections using the byte layout of
 * IReadOnlyVertexCollectionTranscoder. That layout is a 12-byte header holding the index count,
 * the distinct vertex count and the vertex block's byte length, then four bytes per index, then
 * each vertex as the vertex transcoder writes it. Writing and size evaluation are forwarded to
 * that class's internal static helpers, with the triangle collection passed as a vertex
 * collection. Reading repeats the same header parse and index and vertex decoding, but builds the
 * result with Geometry.GetReadOnlyTriangleCollection. The public members check their arguments and
 * buffer lengths before calling the internal static ones.
 */
using RensazaCommon.Utilities;
using RensazaGeometry;
using RensazaGeometry.Collections.Interfaces;
using RensazaGeometry.Factories;
using RensazaGeometry.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;
using System;
using System.Diagnostics.CodeAnalysis;
using RensazaCommon.Utilities.Enums;

namespace LanlaZa.Transcoders.RensazaGeometry.Collections
{

    internal sealed class IReadOnlyTriangleCollectionTranscoder<TCoordinate>
        : IByteTranscoder<IReadOnlyTriangleCollection<TCoordinate>>
        where TCoordinate : IReadOnlyCoordinate
    {


        private static readonly IByteTranscoder<IReadOnlyVertex<TCoordinate>> _VertexTranscoder =
            new IReadOnlyVertexTranscoder<TCoordinate>();


        /// <summary>
        /// These header values mirror the vertex collection transcoder's, and encoding is delegated
        /// to that class, so changing them here alone would make decoding read fields at the wrong
        /// offsets.
        /// </summary>
        private static readonly byte _HeaderByteLength = 12; //IndicesCount + VerticesCount + VerticesByteLength
        private const byte _VerticesCountOffset = 4;
        private const byte _VerticesByteLengthOffset = 8;


        internal static ulong _Transcode(IReadOnlyTriangleCollection<TCoordinate> Value, Span<byte> Target)
        {

            return IReadOnlyVertexCollectionTranscoder<TCoordinate>._Transcode(Value, Target);

        }


        /// <summary>
        /// Expects the span to hold a whole record, which the public Transcode checks first.
        /// Example: a header of 6 indices and 90 vertex bytes decodes indices from bytes 12 to 35
        /// and vertices from the next 90 bytes, and reports 12 + 24 + the vertex bytes actually
        /// consumed.
        /// </summary>
        internal static (IReadOnlyTriangleCollection<TCoordinate>, ulong) _Transcode(ReadOnlySpan<byte> Value)
        {

            var vIndicesCount = UInt32Transcoder._Transcode(Value).Item1;
            var vVerticesCount = UInt32Transcoder._Transcode(Value.Slice(_VerticesCountOffset)).Item1;
            var vVerticesByteLength = UInt32Transcoder._Transcode(Value.Slice(_VerticesByteLengthOffset)).Item1;

            // From here on, offsets are relative to the end of the header, so the index block
            // starts at zero.
            Value = Value.Slice((int)_HeaderByteLength);

            (var vIndices, var vIndicesByteLength) =
                IReadOnlyVertexCollectionTranscoder<TCoordinate>._TranscodeIndices(
                    Value.Slice(0, (int)IReadOnlyVertexCollectionTranscoder<TCoordinate>._GetIndicesByteLength(vIndicesCount)),
                    vIndicesCount
                );
            (var vVertices, var vVerticesByteLengthCalc) =
                IReadOnlyVertexCollectionTranscoder<TCoordinate>._TranscodeVertices(
                    Value.Slice((int)vIndicesByteLength, (int)vVerticesByteLength),
                    vVerticesCount
                );

            // The reported length uses the bytes the vertex decoding actually consumed, not the
            // header's declared vertex byte length.
            var vByteLength = _HeaderByteLength + vIndicesByteLength + vVerticesByteLengthCalc;

            return (
                    Geometry.GetReadOnlyTriangleCollection<TCoordinate>(vVertices, vIndices),
                    vByteLength
                );
        }


        internal static ulong _EvalBytesToRead(ReadOnlySpan<byte> Value)
        {

            return IReadOnlyVertexCollectionTranscoder<TCoordinate>._EvalBytesToRead(Value);

        }


        internal static ulong _EvalBytesToWrite(IReadOnlyTriangleCollection<TCoordinate> Value)
        {

            return IReadOnlyVertexCollectionTranscoder<TCoordinate>._EvalBytesToWrite(Value);

        }

        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value)
        {

            ThrowHelper
                .AssertArgumentNotNull(Value,
                                       MemberName: nameof(EvalBytesToRead));

            // Only the 12 header bytes are needed to size the whole record; Slice throws
            // ArgumentOutOfRangeException if fewer are supplied.
            return _EvalBytesToRead(Value.Slice(0, (int)_HeaderByteLength));

        }
        public ulong EvalBytesToWrite([NotNull] object Value)
        {

            ThrowHelper
                .AssertArgumentNotNull(Value,
                                       MemberName: nameof(EvalBytesToWrite));

            // Anything that is not a triangle collection of this coordinate type is reported
            // through ThrowHelper as an ArgumentException naming the actual type.
            if (Value is IReadOnlyTriangleCollection<TCoordinate> vValue)
            {

                // Checks the collection and its Indices and DistinctVertices, which the size
                // evaluation reads.
                IReadOnlyVertexCollectionTranscoder<TCoordinate>
                    ._ExecNotNullAsserts(vValue, MemberName: nameof(EvalBytesToWrite));

                return _EvalBytesToWrite(vValue);

            }
            else
            {

                return ThrowHelper
                            .Throw(ExceptionTypeTarget.ArgumentException,
                                   ThrowHelper
                                      .GetMessage(ExceptionMessageTemplate.T_TargetTypeNotExpected,
                                                  Value.GetType()),
                                   MemberName: nameof(EvalBytesToWrite));
            }

        }
        public byte[] Transcode([NotNull] IReadOnlyTriangleCollection<TCoordinate> Value)
        {

            IReadOnlyVertexCollectionTranscoder<TCoordinate>
                ._ExecNotNullAsserts(Value, MemberName: nameof(Transcode));

            // The buffer is sized exactly, so the returned array holds only the encoded collection.
            var vBuffer = new byte[_EvalBytesToWrite(Value)];

            _Transcode(Value, vBuffer);

            return vBuffer;

        }
        public ulong Transcode([NotNull] IReadOnlyTriangleCollection<TCoordinate> Value,
                               [NotNull] Span<byte> Target)
        {

            IReadOnlyVertexCollectionTranscoder<TCoordinate>
                ._ExecNotNullAsserts(Value, MemberName: nameof(Transcode));

            // Target is cut to the exact encoded size, so a buffer that is too short fails at
            // Slice before anything is written, and bytes after the record are left untouched.
            return _Transcode(Value,
                              ThrowHelper
                                .AssertArgumentNotNull(Target,
                                                       MemberName: nameof(Transcode))
                                                .Slice(0, (int)_EvalBytesToWrite(Value)));

        }

        public (IReadOnlyTriangleCollection<TCoordinate>,
                ulong) Transcode([NotNull] ReadOnlySpan<byte> Value)
        {

            // The header alone gives the full record length, which is compared with the span
            // length before decoding; a shorter span is reported as ArgumentOutOfRangeException.
            if (_EvalBytesToRead(ThrowHelper
                                    .AssertArgumentNotNull(Value,
                                                           MemberName: nameof(Transcode))
                                    .Slice(0, (int)_HeaderByteLength)) > (ulong)Value.Length)
            {

                ThrowHelper
                    .Throw(ExceptionTypeTarget.ArgumentOutOfRangeException,
                           ThrowHelper
                             .GetMessage(ExceptionMessageTemplate.N_Value,
                                         nameof(Value)),
                           MemberName: nameof(Transcode));
            }

            return _Transcode(Value);

        }
    }
}
