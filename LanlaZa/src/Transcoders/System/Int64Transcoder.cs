/*
 * Converts a long to and from eight bytes in native byte order, and reports that fixed size. The
 * public instance methods validate the span and cut it to eight bytes before delegating to the
 * static internal methods. The internal methods skip validation and pin the span to copy the value
 * with a single pointer access. Sizes come from the constant, never from the data.
 */
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Monads;

using LanlaZa.Transcoders.Interfaces;

using System;
using System.Diagnostics.CodeAnalysis;

using static RensazaCommon.Utilities.Interfaces.IExceptionMessageParameters;

namespace LanlaZa.Transcoders.System;

/// <summary>
///     Provides methods to transcode a <see cref="long" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class Int64Transcoder : IByteTranscoder<long> {

    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(long, Span{byte}, ulong)" />
    internal static ulong _Transcode([NotNull] long Value, [NotNull] Span<byte> Target) {

        #region Local Methods

        // Pins the sink and writes all eight bytes of Source at once through a long pointer. The
        // sink must hold at least eight bytes.
        unsafe void FixedWriteBytes(long Source, Span<byte> Sink) {
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                *(long*)SinkPtr = Source;
            }
        }

        #endregion


        FixedWriteBytes(Value, Target);
        // Reports eight bytes written so the caller can move past this value.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static unsafe (long, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        ulong Length = _ByteLength;
        long  Res;
        fixed (byte* ValuePtr = &Value.GetPinnableReference()) {
            // Reinterprets the first eight bytes as one long in native order; for example, FF
            // repeated eight times reads as -1.
            Res = *(long*)ValuePtr;
        }

        return (Res, Length);
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // A long always occupies eight bytes, so the input span is not examined.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // Only a boxed long passes; an int holding the same number is rejected with an
        // ArgumentException.
        if (Value is not long) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] long Value) {
        // Produces the same native-order bytes as the span overload, in a new eight-byte array.
        return BitConverter.GetBytes(Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] long Value, [NotNull] Span<byte> Target) {
        // Slice throws if the target is shorter than eight bytes, so the unchecked pointer write
        // never runs past the span.
        return _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (long, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        // Reading also slices to eight bytes first, rejecting short input and ignoring anything
        // after the value.
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    #endregion

    internal const byte _ByteLength = 8;
}
