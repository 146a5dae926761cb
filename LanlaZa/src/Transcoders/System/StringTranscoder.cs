/*
 * Converts a string to and from a length-prefixed block: an 8-byte header holding the total block
 * size, header included, followed by the text encoded with the shared Transcoder.TextEncoding.
 * Writing first measures the block with _EvalBytesToWrite, then writes the header and encodes into
 * the rest. Reading takes the header, then decodes only the bytes after it. The header count lets
 * a caller skip a stored string without decoding it; for example, text that encodes to 3 bytes
 * gives an 11-byte block whose header holds 11.
 */
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Monads;

using LanlaZa.Factories;
using LanlaZa.Interfaces;
using LanlaZa.Transcoders.Interfaces;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using static RensazaCommon.Utilities.Interfaces.IExceptionMessageParameters;

namespace LanlaZa.Transcoders.System;

/// <summary>
///     Provides methods to transcode a <see cref="string" /> value to a raw <see cref="byte" /> array and back.
/// </summary>
internal sealed class StringTranscoder : IByteTranscoder<string> {
    /// <summary>
    /// Width of the header, which holds one unsigned 64-bit count written by UInt64Transcoder.
    /// </summary>
    internal const byte _HeaderByteSize = 8;

    // Cache the TextEncoding in a static field here
    private static readonly Encoding _TextEncoding = Transcoder.TextEncoding;

    internal static unsafe void _Transcode([NotNull] string Value, [NotNull] Span<byte> Target, ulong ValueByteLength) {
        // The header receives the whole block size, not just the text's byte count.
        UInt64Transcoder._Transcode(ValueByteLength, Target);

        // For an 11-byte block, this leaves 3 bytes for the text.
        int ContentByteLength = (int)ValueByteLength - _HeaderByteSize;

        // An empty string gives a block of exactly eight bytes, so nothing follows the header and
        // no empty slice is pinned.
        if (ValueByteLength > _HeaderByteSize) {
            Span<byte> Sink = Target.Slice(_HeaderByteSize, ContentByteLength);
            fixed (char* ValuePtr = Value)
            fixed (byte* SinkPtr = &Sink.GetPinnableReference()) {
                // Encodes straight from the pinned characters into the sink; ContentByteLength
                // bounds how much the encoder may write.
                _TextEncoding.GetBytes(ValuePtr, Value.Length, SinkPtr, ContentByteLength);
            }
        }
    }

    internal static (string, ulong) _Transcode([NotNull] ReadOnlySpan<byte> Value) {
        // The header's value is the full block size, and it doubles as the byte count returned.
        ulong InternalValueLength = UInt64Transcoder._Transcode(Value).Item1;

        // Reports the whole block as read, so the caller's offset lands just past the text.
        return (_Transcode(Value, InternalValueLength), InternalValueLength);
    }

    internal static unsafe string _Transcode([NotNull] ReadOnlySpan<byte> Value, ulong TotalByteLength) {
        var CurrentValue = string.Empty;

        // A header value of eight or less yields an empty string.
        if (TotalByteLength > _HeaderByteSize) {
            int ContentByteLength = (int)TotalByteLength - _HeaderByteSize;
            var Source            = Value.Slice(_HeaderByteSize, ContentByteLength);
            fixed (byte* SourcePtr = &Source.GetPinnableReference()) {
                CurrentValue = _TextEncoding.GetString(SourcePtr, ContentByteLength);
            }
        }

        return CurrentValue;
    }

    /// <summary>
    /// The measured text size plus the header; this must match what _Transcode later encodes.
    /// </summary>
    internal static ulong _EvalBytesToWrite(string Value) => (ulong)(_TextEncoding.GetByteCount(Value) + _HeaderByteSize);

    /// <summary>
    /// Returns the stored total, header included, without decoding the text.
    /// </summary>
    internal static ulong _EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) => UInt64Transcoder._Transcode(Value).Item1;


    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) {
        // Only the header is needed, so input shorter than eight bytes throws in Slice.
        return _EvalBytesToRead(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToRead)).Slice(0, _HeaderByteSize));
    }

    public ulong EvalBytesToWrite([NotNull] object Value) {
        ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite));
        // Anything other than a string is passed to ThrowHelper.Throw as an invalid type.
        return Value is string CurrentValue ? _EvalBytesToWrite(CurrentValue) : ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
    }

    public byte[] Transcode([NotNull] string Value) {
        // Allocates exactly the measured size, so the header and text fill the array with no
        // slack.
        var Res    = new byte[_EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)))];
        var ResLen = (ulong)Res.Length;
        _Transcode(Value, Res, ResLen);
        return Res;
    }

    public ulong Transcode([NotNull] string Value, [NotNull] Span<byte> Target) {
        ulong ValueLength = _EvalBytesToWrite(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)));
        // Passing the measured length keeps the header in agreement with the bytes written. Target
        // must have at least that many bytes.
        _Transcode(Value, ThrowHelper.AssertArgumentNotNull(Target, null, nameof(Transcode)), ValueLength);
        return ValueLength;
    }

    public (string, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        return _Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)));
    }
}
