/*
 * Converts a float to and from four bytes holding its raw IEEE 754 bit pattern in native byte
 * order. The public instance methods check arguments and cut the span to four bytes, then delegate
 * to the static internal methods. The internal methods pin the span and copy the bits with a
 * pointer access, with no numeric conversion. Every size this class reports is the constant four.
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
///     Provides methods to transcode a <see cref="float" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class SingleTranscoder : IByteTranscoder<float> {

    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(float, Span{byte}, ulong)" />
    internal static unsafe ulong _Transcode([NotNull] float Value, [NotNull] Span<byte> Target) {

        #region Local Methods

        // Taking Source's address and reading it as an int copies its exact 32 bits, so NaN
        // payloads and negative zero survive. The sink must hold at least four bytes.
        void FixedWriteBytes(float Source, Span<byte> Sink) {
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                *(int*)SinkPtr = *(int*)&Source;
            }
        }

        #endregion


        FixedWriteBytes(Value, Target);
        // Reports four bytes written so the caller can advance its offset.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static unsafe (float Value, ulong BytesRead) _Transcode(ReadOnlySpan<byte> Value) {
        fixed (byte* ValuePtr = &Value.GetPinnableReference()) {
            // Reads the first four bytes directly as a float; the pin is released as the method
            // returns.
            return (*(float*)ValuePtr, _ByteLength);
        }
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // Every float takes four bytes, so the span is not inspected.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // Only a boxed float is accepted; a double or int raises an ArgumentException.
        if (Value is not float) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] float Value) {
        // BitConverter yields the same native-order bit pattern that the span overload writes.
        return BitConverter.GetBytes(Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] float Value, [NotNull] Span<byte> Target) {
        // Slicing to four bytes first makes a short target throw before the pointer write and
        // leaves later bytes alone.
        return _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (float, ulong) Transcode(ReadOnlySpan<byte> Value) {
        // Input shorter than four bytes throws in Slice, and anything after the fourth byte is
        // ignored.
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    #endregion

    internal const byte _ByteLength = 4;
}
