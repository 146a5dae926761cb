/*
 * Converts an int to and from four bytes in the machine's native byte order, and reports that
 * fixed size. The public instance methods check their arguments and cut the span to four bytes,
 * then hand off to the static internal methods. Those pin the span and move the value through a
 * raw pointer, and other code can call them directly without those checks. Each size this class
 * reports is the constant four, whatever the value or input span.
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
///     Provides methods to transcode a <see cref="int" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class Int32Transcoder : IByteTranscoder<int> {

    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(int, Span{byte}, ulong)" />
    internal static ulong _Transcode([NotNull] int Value, [NotNull] Span<byte> Target) {

        #region Local Methods

        // Pins the span so its first byte has a stable address, then stores all four bytes of
        // Source in one pointer write. The caller must supply at least four bytes.
        unsafe void FixedWriteBytes(int Source, Span<byte> Sink) {
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                *(int*)SinkPtr = Source;
            }
        }

        #endregion


        FixedWriteBytes(Value, Target);
        // Returns the fixed size rather than a measured one, so a caller can advance its write
        // offset by four.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static unsafe (int, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        int Res;
        fixed (byte* ValuePtr = &Value.GetPinnableReference()) {
            // Reads the first four bytes as one int in native order; for example, 01 00 00 00
            // gives 1 on a little-endian machine.
            Res = *(int*)ValuePtr;
        }

        return (Res, _ByteLength);
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // The size does not depend on content, so the span is never inspected.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // The boxed value must be exactly an int, so a long or short that could convert is still
        // rejected with an ArgumentException.
        if (Value is not int) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] int Value) {
        // BitConverter also uses native order, so this array holds the same bytes the span
        // overload writes.
        return BitConverter.GetBytes(Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] int Value, [NotNull] Span<byte> Target) {
        // Slicing to four bytes first makes a too-short target fail inside Slice before any
        // pointer write. Bytes past the fourth in a longer target are left untouched.
        return _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (int, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        // The same slice rule applies to reading: fewer than four input bytes throw, and extra
        // trailing bytes are ignored.
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    #endregion

    internal const byte _ByteLength = 4;
}
