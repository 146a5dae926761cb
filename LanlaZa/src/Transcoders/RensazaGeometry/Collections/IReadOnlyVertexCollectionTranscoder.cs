/*
 * Serializes a vertex collection into a self-describing byte record and reads it back. The record
 * starts with a 12-byte header of three unsigned 32-bit fields: the index count at offset 0, the
 * distinct vertex count at 4 and the vertex block byte length at 8. One 4-byte entry per index
 * follows, then each distinct vertex as encoded by IReadOnlyVertexTranscoder. Writers size the
 * buffer with _EvalBytesToWrite before calling _Transcode, while readers call _EvalBytesToRead on
 * the header to learn the whole record's length before decoding. The triangle collection
 * transcoder also writes and sizes through these internal static helpers.
 */
using RensazaCommon;
using RensazaCommon.Collections.Interfaces;
using RensazaCommon.Utilities;
using RensazaGeometry;
using RensazaGeometry.Collections.Interfaces;
using RensazaGeometry.Factories;
using RensazaGeometry.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RensazaCommon.Utilities.Enums;

namespace LanlaZa.Transcoders.RensazaGeometry.Collections
{

    /// <summary>
    /// Holds no instance state; every field is static readonly, so any instance behaves the same.
    /// </summary>
    internal sealed class IReadOnlyVertexCollectionTranscoder<TCoordinate>
        : IByteTranscoder<IReadOnlyVertexCollection<TCoordinate>>
        where TCoordinate : IReadOnlyCoordinate
    {


        /// <summary>
        /// These shared zero-length arrays are returned when a decoded count is zero, so empty
        /// records allocate no arrays.
        /// </summary>
        private static readonly uint[] _EmptyIndicesTranscode = Array.Empty<uint>();
        private static readonly IReadOnlyVertex<TCoordinate>[] _EmptyVerticesTranscode = Array.Empty<IReadOnlyVertex<TCoordinate>>();
        private static readonly IByteTranscoder<IReadOnlyVertex<TCoordinate>> _VertexTranscoder =
            new IReadOnlyVertexTranscoder<TCoordinate>();


        /// <summary>
        /// _EvalBytesToRead and both _Transcode overloads rely on these offsets, and the triangle
        /// collection transcoder repeats them.
        /// </summary>
        private static readonly byte _HeaderByteLength = 12; //IndicesCount + VerticesCount + VerticesByteLength
        private const byte _IndexByteLength = sizeof(UInt32);
        private const byte _VerticesCountOffset = 4;
        private const byte _VerticesByteLengthOffset = 8;


        /// <summary>
        /// Checks the collection and the two members that every encode and size path reads.
        /// Individual vertices are not checked here; _EvalBytesToWrite asserts them one by one.
        /// </summary>
        internal static void _ExecNotNullAsserts(IReadOnlyVertexCollection<TCoordinate> Value,
                                                 string? MemberName)
        {

            ThrowHelper
                .AssertArgumentNotNull(Value,
                                       MemberName: MemberName);
            ThrowHelper
                .AssertArgumentNotNull(Value.Indices,
                                       MemberName: MemberName);
            ThrowHelper
                .AssertArgumentNotNull(Value.DistinctVertices,
                                       MemberName: MemberName);

        }


        internal static uint _GetIndicesByteLength(uint IndicesCount)
        {
            // Example: 6 indices take 6 * 4 = 24 bytes.
            return IndicesCount * _IndexByteLength;
        }


        /// <summary>
        /// Writes each index as a 4-byte unsigned value, back to back, and returns the bytes
        /// written. Target must hold at least Count * 4 bytes; an empty collection writes nothing
        /// and returns 0.
        /// </summary>
        internal static ulong _TranscodeIndices(IReadOnlyContiguousCollection<uint> Value,
                                                Span<byte> Target)
        {

            ulong vByteLength = 0;

            if (Value.Count > 0)
            {
                // vTarget is a local cursor that moves forward 4 bytes per index.
                var vTarget = Target;
                for (var i = 0U; i < Value.Count; i++)
                {
                    vByteLength += UInt32Transcoder._Transcode(Value[i], vTarget.Slice(0, _IndexByteLength));
                    vTarget = vTarget.Slice(_IndexByteLength);
                }
            }

            return vByteLength;
        }


        /// <summary>
        /// Writes the vertices back to back and returns the total bytes written; Target must have
        /// room for all of them.
        /// </summary>
        internal static ulong _TranscodeVertices(IReadOnlyContiguousCollection<IReadOnlyVertex<TCoordinate>> Value,
                                                 Span<byte> Target)
        {

            ulong vByteLength = 0;

            if (Value.Count > 0)
            {
                ulong vVertexByteLength;
                for (var i = 0U; i < Value.Count; i++)
                {
                    // The vertex transcoder receives the whole remaining span and reports how many
                    // bytes it wrote, and that count advances the cursor, because no fixed
                    // per-vertex stride is assumed.
                    vVertexByteLength = _VertexTranscoder.Transcode(Value[i], Target);
                    vByteLength += vVertexByteLength;
                    Target = Target.Slice((int)vVertexByteLength);
                }
            }

            return vByteLength;
        }


        /// <summary>
        /// Reads IndicesCount 4-byte entries from the start of Value. The reported length is
        /// IndicesCount * 4, or 0 together with the shared empty array when the count is zero.
        /// </summary>
        internal static (uint[], ulong) _TranscodeIndices(ReadOnlySpan<byte> Value,
                                                                uint IndicesCount)
        {

            uint[] vIndices = _EmptyIndicesTranscode;

            ulong vByteLength = 0;

            if (IndicesCount > 0)
            {
                vIndices = new uint[(int)IndicesCount];
                for (var i = 0; i < IndicesCount; i++)
                {

                    ref uint vI = ref vIndices[i];

                    vI = UInt32Transcoder._Transcode(Value.Slice(0, _IndexByteLength)).Item1;
                    Value = Value.Slice(_IndexByteLength);

                }
                vByteLength = _GetIndicesByteLength(IndicesCount);
            }

            return (vIndices, vByteLength);
        }


        /// <summary>
        /// Decodes VerticesCount vertices laid back to back from the start of Value and returns
        /// them with the total bytes consumed.
        /// </summary>
        internal static (IReadOnlyVertex<TCoordinate>[], ulong) _TranscodeVertices(ReadOnlySpan<byte> Value,
                                                                                         uint VerticesCount)
        {

            IReadOnlyVertex<TCoordinate>[] vVertices = _EmptyVerticesTranscode;

            ulong vByteLength = 0;

            if (VerticesCount > 0)
            {
                // Capacity is limited to the number of available bytes, so a large declared count
                // alone does not preallocate a large list; the list still grows if more vertices
                // are added.
                var vVertexList = new List<IReadOnlyVertex<TCoordinate>>((int)Math.Min(VerticesCount, (uint)Value.Length));
                ulong vVertexByteLength;
                for (var i = 0; i < VerticesCount; i++)
                {

                    // Each vertex's size comes from EvalBytesToRead on the remaining bytes, the
                    // decoder gets exactly that slice, and the cursor advances by what the decoder
                    // reports consuming.
                    IReadOnlyVertex<TCoordinate> vVertex;
                    (vVertex, vVertexByteLength) = _VertexTranscoder.Transcode(Value.Slice(0, (int)_VertexTranscoder.EvalBytesToRead(Value)));
                    vVertexList.Add(vVertex);
                    Value = Value.Slice((int)vVertexByteLength);
                    vByteLength += vVertexByteLength;

                }
                vVertices = vVertexList.ToArray();
            }

            return (vVertices, vByteLength);
        }


        /// <summary>
        /// Writes the full record into Target, which must be at least _EvalBytesToWrite(Value)
        /// bytes long, and returns the number of bytes written.
        /// </summary>
        internal static ulong _Transcode(IReadOnlyVertexCollection<TCoordinate> Value, Span<byte> Target)
        {

            var vIndicesByteLength = _GetIndicesByteLength(Value.Indices.Count);

            uint vVerticesByteLength = 0;

            ulong vByteLength = 0;

            // Emptiness is judged by the collection's own count as a collection of vertices. When
            // that count is zero, both count fields are written as zero and no index or vertex
            // blocks are written.
            if (((IReadOnlyCollection<IReadOnlyVertex<TCoordinate>>)Value).Count > 0)
            {

                vByteLength += UInt32Transcoder._Transcode(Value.Indices.Count, Target);
                vByteLength += UInt32Transcoder._Transcode(Value.DistinctVertices.Count, Target.Slice(_VerticesCountOffset));

                // Indices start right after the 12-byte header, in a slice of exactly Count * 4
                // bytes.
                vByteLength += _TranscodeIndices(Value.Indices, Target.Slice(_HeaderByteLength, (int)vIndicesByteLength));

                // With each count write adding 4 bytes, vByteLength here is 8 plus the index
                // block, and adding the 4 bytes of the not-yet-written length field gives the
                // vertex block's start. Example: 3 indices give 4 + 4 + 12 = 20, plus 4 = 24,
                // which equals 12 + 12.
                vVerticesByteLength = (uint)_TranscodeVertices(Value.DistinctVertices, Target.Slice((int)(sizeof(uint) + vByteLength)));

            }
            else
            {

                // An all-zero 32-bit field decodes as 0 through UInt32Transcoder, so the reader
                // sees empty counts.
                vByteLength += Int32Transcoder._Transcode(0, Target);
                vByteLength += Int32Transcoder._Transcode(0, Target.Slice(_VerticesCountOffset));

            }
            // The vertex block length goes into the header last, once the vertices have been
            // written and measured. It is stored as a 32-bit value and is 0 in the empty case.
            vByteLength += vVerticesByteLength;
            vByteLength += UInt32Transcoder._Transcode(vVerticesByteLength, Target.Slice(_VerticesByteLengthOffset));

            return vByteLength;
        }


        /// <summary>
        /// Expects Value to begin at a record header and contain the whole record, which the public
        /// Transcode checks first; the returned length uses the bytes the vertices actually
        /// consumed.
        /// </summary>
        internal static (IReadOnlyVertexCollection<TCoordinate>, ulong) _Transcode(ReadOnlySpan<byte> Value)
        {

            var vIndicesCount = UInt32Transcoder._Transcode(Value).Item1;
            var vVerticesCount = UInt32Transcoder._Transcode(Value.Slice(_VerticesCountOffset)).Item1;
            var vVerticesByteLength = UInt32Transcoder._Transcode(Value.Slice(_VerticesByteLengthOffset)).Item1;

            // Offsets below are relative to the end of the header. Indices take the first
            // IndicesCount * 4 bytes, and vertices get a slice of exactly the declared vertex byte
            // length right after them, so vertex decoding stays inside the record.
            Value = Value.Slice((int)_HeaderByteLength);

            (var vIndices, var vIndicesByteLength) =
                _TranscodeIndices(
                                                    Value.Slice(0, (int)_GetIndicesByteLength(vIndicesCount)),
                                                    vIndicesCount
                                                );
            (var vVertices, var vVerticesByteLengthCalc) =
                _TranscodeVertices(
                                                    Value.Slice((int)vIndicesByteLength, (int)vVerticesByteLength),
                                                    vVerticesCount
                                                );

            var vByteLength = _HeaderByteLength + vIndicesByteLength + vVerticesByteLengthCalc;

            return (
                    Geometry.GetReadOnlyVertexCollection<TCoordinate>(vVertices, vIndices),
                    vByteLength
                );
        }


        /// <summary>
        /// Needs only the header and computes in ulong: 12 + index count * 4 + vertex block length.
        /// Example: 5 indices and 60 vertex bytes give 12 + 20 + 60 = 92. The vertex count field
        /// plays no part.
        /// </summary>
        internal static ulong _EvalBytesToRead(ReadOnlySpan<byte> Value)
        {

            var vIndicesCount = UInt32Transcoder._Transcode(Value).Item1;
            var vVerticesByteLength = UInt32Transcoder._Transcode(Value.Slice(_VerticesByteLengthOffset)).Item1;

            return (ulong)_HeaderByteLength + (ulong)vIndicesCount * _IndexByteLength + (ulong)vVerticesByteLength;

        }


        /// <summary>
        /// Asks the vertex transcoder for the size of every distinct vertex, asserting each one is
        /// non-null, and returns 12 + index count * 4 + their sum, the size _Transcode writes for a
        /// non-empty collection.
        /// </summary>
        internal static ulong _EvalBytesToWrite(IReadOnlyVertexCollection<TCoordinate> Value)
        {

            var vIndicesByteLength = _GetIndicesByteLength(Value.Indices.Count);
            ulong vVerticesByteLength = 0;
            for (var i = 0U; i < Value.DistinctVertices.Count; i++)
            {
                vVerticesByteLength
                    += IReadOnlyVertexTranscoder<TCoordinate>
                        ._EvalBytesToWrite(ThrowHelper
                                                .AssertArgumentNotNull(Value.DistinctVertices[i],
                                                                       MemberName: nameof(_EvalBytesToWrite)));
            }

            return _HeaderByteLength + vIndicesByteLength + vVerticesByteLength;
        }


        public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value)
        {

            ThrowHelper
                .AssertArgumentNotNull(Value,
                                       MemberName: nameof(EvalBytesToRead));

            // Slicing to the header makes a span shorter than 12 bytes fail with
            // ArgumentOutOfRangeException before any field is read.
            return _EvalBytesToRead(Value.Slice(0, (int)_HeaderByteLength));

        }

        public ulong EvalBytesToWrite([NotNull] object Value)
        {

            ThrowHelper
                .AssertArgumentNotNull(Value,
                                       MemberName: nameof(EvalBytesToWrite));

            // Anything that is not a vertex collection of this coordinate type is reported through
            // ThrowHelper as an ArgumentException naming the actual type.
            if (Value is IReadOnlyVertexCollection<TCoordinate> vValue)
            {

                _ExecNotNullAsserts(vValue, MemberName: nameof(EvalBytesToWrite));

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

        public byte[] Transcode([NotNull] IReadOnlyVertexCollection<TCoordinate> Value)
        {

            _ExecNotNullAsserts(Value,
                                MemberName: nameof(Transcode));

            // Sized exactly by _EvalBytesToWrite, which also asserts each vertex is non-null
            // before any encoding starts.
            var vBuffer = new byte[_EvalBytesToWrite(Value)];

            _Transcode(Value, vBuffer);

            return vBuffer;

        }
        public ulong Transcode([NotNull] IReadOnlyVertexCollection<TCoordinate> Value,
                               [NotNull] Span<byte> Target)
        {

            _ExecNotNullAsserts(Value,
                                MemberName: nameof(Transcode));

            // Slicing Target to the exact encoded size makes a short buffer fail before any byte
            // is written and leaves bytes after the record untouched.
            return _Transcode(Value,
                              ThrowHelper
                                .AssertArgumentNotNull(Target,
                                                       MemberName: nameof(Transcode))
                                                .Slice(0, (int)_EvalBytesToWrite(Value)));

        }

        public (IReadOnlyVertexCollection<TCoordinate>,
                ulong) Transcode([NotNull] ReadOnlySpan<byte> Value)
        {

            // The header's declared total is compared with the span length before decoding; a span
            // too short for the whole record is reported as ArgumentOutOfRangeException.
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
