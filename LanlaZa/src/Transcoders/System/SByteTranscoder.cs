/*
 * Converts an sbyte to and from one byte by reinterpreting its bits as a byte and delegating to
 * the byte transcoder. The static internal methods call ByteTranscoder's static methods directly.
 * The public instance methods go through a byte transcoder instance obtained once from the
 * Transcoder factory, so their argument checks and span handling are whatever that transcoder
 * does. The cast keeps the bit pattern: -1 is stored as 255, and 255 reads back as -1.
 */
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Monads;

using LanlaZa.Factories;
using LanlaZa.Transcoders.Interfaces;

using System;
using System.Diagnostics.CodeAnalysis;

using static RensazaCommon.Utilities.Interfaces.IExceptionMessageParameters;

namespace LanlaZa.Transcoders.System;

/// <summary>
///     Provides methods to transcode a <see cref="sbyte" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class SByteTranscoder : IByteTranscoder<sbyte> {

    #region Fields

    /// <summary>
    /// Fetched once when the class is initialised and shared by all instances.
    /// </summary>
    private static readonly IByteTranscoder<byte> _ByteTranscoder = Transcoder.GetByteTranscoder();

    #endregion


    #region Methods

    /// <inheritdoc
    ///     cref="_Transcode(sbyte, Span{byte}, ulong)" />
    internal static ulong _Transcode([NotNull] sbyte Value, [NotNull] Span<byte> Target) {
        // The byte cast keeps the two's-complement bits, so -128 is passed on as 128.
        return ByteTranscoder._Transcode((byte)Value, Target);
    }

    /// <inheritdoc
    ///     cref="_Transcode(ReadOnlySpan{byte})" />
    internal static (sbyte, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        var (Res, Length) = ByteTranscoder._Transcode(Value);

        // Casting back restores the sign; the byte count comes unchanged from the byte transcoder.
        return ((sbyte)Res, Length);
    }

    internal static ulong _EvalBytesToWrite() => _ByteLength;


    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToRead(ReadOnlySpan{byte})" />
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // An sbyte is one byte, so the input span is not read.
        return _ByteLength;
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder.EvalBytesToWrite(object)" />
    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // The boxed value must be an sbyte; a byte holding the same bits is still rejected with an
        // ArgumentException.
        if (Value is not sbyte) {
            ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
        }

        return _EvalBytesToWrite();
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis)" />
    public byte[] Transcode([NotNull] sbyte Value) {
        // The bytes are the byte transcoder's output for the reinterpreted value.
        return _ByteTranscoder.Transcode((byte)Value);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(TThis, Span{byte})" />
    public ulong Transcode([NotNull] sbyte Value, [NotNull] Span<byte> Target) {
        // The target is handed on unchecked here; any length or null checks belong to the byte
        // transcoder.
        return _ByteTranscoder.Transcode((byte)Value, Target);
    }

    /// <inheritdoc
    ///     cref="IByteTranscoder{TThis}.Transcode(ReadOnlySpan{byte})" />
    public (sbyte, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        var (Res, Length) = _ByteTranscoder.Transcode(Value);
        // Reads through the byte transcoder, then recasts so that 200 comes back as -56.
        return ((sbyte)Res, Length);
    }

    #endregion

    internal const byte _ByteLength = 1;
}
