/*
 * Stores a Type as its assembly-qualified name through the string transcoder, so sizes, header and
 * byte layout are those of the string format. Reading decodes the name and resolves it back with
 * Type.GetType.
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

internal sealed class TypeTranscoder : IByteTranscoder<Type> {
    /// <summary>
    /// Obtained once from the factory and shared by all instances.
    /// </summary>
    private static readonly IByteTranscoder<string> _StringTranscoder = Transcoder.GetStringTranscoder();

    /// <summary>
    /// The size is that of the encoded name string, header included.
    /// </summary>
    internal static ulong _EvalBytesToWrite([NotNull] Type Value) => _StringTranscoder.EvalBytesToWrite(Value.AssemblyQualifiedName);

    /// <summary>
    /// The stored count is in the string header, so reading is handed on unchanged.
    /// </summary>
    public ulong EvalBytesToRead([NotNull] ReadOnlySpan<byte> Value) => _StringTranscoder.EvalBytesToRead(Value);

    public ulong EvalBytesToWrite([NotNull] object Value) {
        // Non-Type values are rejected through ThrowHelper.Throw as an invalid type.
        return ThrowHelper.AssertArgumentNotNull(Value, null, nameof(EvalBytesToWrite)) is Type CurrentValue ? _EvalBytesToWrite(CurrentValue) : ThrowHelper.Throw(ExceptionTypeTarget.ArgumentException, ThrowHelper.GetMessage(ExceptionMessageTemplate.InvalidType, Value.GetType()), nameof(EvalBytesToWrite));
    }

    public byte[] Transcode([NotNull] Type Value) =>
        _StringTranscoder.Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).AssemblyQualifiedName);

    public ulong Transcode([NotNull] Type Value, [NotNull] Span<byte> Target) =>
        _StringTranscoder.Transcode(ThrowHelper.AssertArgumentNotNull(Value, null, nameof(Transcode)).AssemblyQualifiedName, Target);

    public (Type, ulong) Transcode([NotNull] ReadOnlySpan<byte> Value) {
        var (Res, Length) = _StringTranscoder.Transcode(Value);
        // Type.GetType returns null rather than throwing when the name cannot be resolved here, so
        // a caller can receive null together with a valid byte count.
        return (Type.GetType(Res), Length);
    }
}
