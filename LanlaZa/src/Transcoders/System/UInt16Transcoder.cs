/*
 * Converts a ushort to and from two bytes in native byte order, and reports that fixed size. The
 * public instance methods validate and cut the span to two bytes, then delegate to the static
 * internal methods. The internal methods pin the span and copy the value through a short pointer.
 * Casting between ushort and short keeps the bits, so no value range is lost either way.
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
///     Provides methods to transcode a <see cref="ushort" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class UInt16Transcoder : IByteTranscoder<ushort> {

    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(ushort, Span{byte}, ulong)" />
    internal static unsafe ulong _Transcode([NotNull] ushort Value, [NotNull] Span<byte> Target) {

        #region Local Methods

        // Pins the sink and writes two bytes at once; the short cast keeps the bits, so 65535 is
        // stored as FF FF.
        void FixedWriteBytes(ushort Source, Span<byte> Sink) {
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                *(short*)SinkPtr = (short)Source;
            }
        }

        #endregion


        FixedWriteBytes(Value, Target);
        // Reports two bytes written so the caller can advance.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static unsafe (ushort, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        ulong  Length = _ByteLength;
        ushort Res;
        fixed (byte* ValuePtr = &Value.GetPinnableReference()) {
            // Reads two bytes as a short and casts back; FF FF gives -1 as short, which becomes
            // 65535.
            Res = (ushort)(*(short*)ValuePtr);
        }

        return (Res, Length);
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // Every ushort is two bytes, so the span is not read.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // Only a boxed ushort passes; a short or int holding the same number is rejected with an
        // ArgumentException.
        if (Value is not ushort) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] ushort Value) {
        // BitConverter writes the same native-order bytes as the span overload.
        return BitConverter.GetBytes(Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] ushort Value, [NotNull] Span<byte> Target) {
        // Slicing to two bytes first makes a short target throw before the unchecked pointer
        // write.
        return _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (ushort, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        // Input with fewer than two bytes throws in Slice, and bytes after the second are ignored.
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).Slice(0, (int)_EvalBytesToWrite()));
    }

    #endregion

    internal const byte _ByteLength = 2;
}
