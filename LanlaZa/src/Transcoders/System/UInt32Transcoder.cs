/*
 * Converts a uint to and from four bytes in native byte order, and reports that fixed size. The
 * public instance methods check arguments and cut the span to four bytes before calling the static
 * internal methods. The internal methods pin the span and copy the value through an int pointer.
 * The casts between uint and int keep the bit pattern, so the full unsigned range round-trips.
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
///     Provides methods to transcode a <see cref="uint" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class UInt32Transcoder : IByteTranscoder<uint> {

    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(uint, Span{byte}, ulong)" />
    internal static unsafe ulong _Transcode([NotNull] uint Value, [NotNull] Span<byte> Target) {

        #region Local Methods

        // Pins the sink and stores four bytes at once; the int cast keeps the bits, so 4294967295
        // is written as FF FF FF FF.
        void FixedWriteBytes(uint Source, Span<byte> Sink) {
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                *(int*)SinkPtr = (int)Source;
            }
        }

        #endregion


        FixedWriteBytes(Value, Target);
        // Reports four bytes written so the caller can move on.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static unsafe (uint, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        fixed (byte* ValuePtr = &Value.GetPinnableReference()) {
            // Reads four bytes as an int and casts back; FF FF FF FF is -1 as int and becomes
            // 4294967295.
            return ((uint)(*(int*)ValuePtr), _ByteLength);
        }
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // A uint is always four bytes, so the span is not inspected.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // Only a boxed uint is accepted; an int with the same value is rejected with an
        // ArgumentException.
        if (Value is not uint) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] uint Value) {
        // Gives the same native-order bytes as the span overload, in a new four-byte array.
        return BitConverter.GetBytes(Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] uint Value, [NotNull] Span<byte> Target) {
        // Slice throws for targets shorter than four bytes, so the pointer write stays inside the
        // span.
        return _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (uint, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        // Fewer than four input bytes throw in Slice, and anything after the value is ignored.
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    #endregion

    internal const byte _ByteLength = 4;
}
