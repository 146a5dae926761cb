/*
 * Converts a PBR metallic-roughness block to and from bytes: the encoded name comes first, then a
 * fixed segment holding the metallic factor, the roughness factor and the base colour. Since the
 * name is the only variable part, every size is the name's encoded length plus
 * _FixedSegmentByteLength, and the factor offsets are found from where the name ends. The public
 * members check arguments and span lengths, then call the static methods, which the material
 * transcoder also calls directly for its nested block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using RensazaCommon.ObjectModel.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.RensazaCommon.ObjectModel;
using LanlaZa.Transcoders.System;

namespace LanlaZa.Transcoders.RensazaGLTF.Version2.Specification
{
  internal sealed class IPBRMetallicRoughnessTranscoder : IByteTranscoder<IPBRMetallicRoughness>
  {
    private const Byte _HeaderByteLength = StringTranscoder._HeaderByteSize; // 8-byte header
    /// <summary>
    /// This equals two Singles, so within the fixed segment the colour starts right after metallic
    /// (offset 0) and roughness (offset 4).
    /// </summary>
    private const Byte _BaseColorFactorOffset = 8; // PBR Base Colour Factor Offset

    private static readonly Byte _FixedSegmentByteLength = _GetFixedSegmentByteLength();

    private static Byte _GetFixedSegmentByteLength()
    {
      // The colour takes its scaled length, and each of the two factors takes one Single length.
      return (Byte)(IColourTranscoder._ScaledByteLength +
                    SingleTranscoder._EvalBytesToWrite() * 2); // MetallicFactor & RoughnessFactor
    }

    #region General
    /// <summary>
    /// ValueByteLength must be the full length from _EvalBytesToWrite, because the name's length is
    /// recovered by subtracting the fixed segment. For example, a name that encodes to 13 bytes
    /// puts metallic at 13, roughness at 17 and the colour at 21.
    /// </summary>
    internal static void _Transcode([NotNull] IPBRMetallicRoughness Value, [NotNull] Span<Byte> Target, UInt64 ValueByteLength)
    {
      // write required properties
      UInt64 variableSectionLength = ValueByteLength - _FixedSegmentByteLength;
      Int32 factorsOffset = (Int32)variableSectionLength;

      StringTranscoder._Transcode(Value.Name, Target, variableSectionLength);
      SingleTranscoder._Transcode(Value.MetallicFactor, Target.Slice(factorsOffset));
      SingleTranscoder._Transcode(Value.RoughnessFactor, Target.Slice(factorsOffset + sizeof(Single)));
      IColourTranscoder._Transcode(Value.BaseColorFactor, Target.Slice(factorsOffset + _BaseColorFactorOffset));
    }

    /// <summary>
    /// The name's byte count marks the start of the fixed segment, so the factors are read at the
    /// same offsets the writer used.
    /// </summary>
    internal static (IPBRMetallicRoughness Value, UInt64 BytesTranscoded) _Transcode(ReadOnlySpan<Byte> Value)
    {
      (String? Value, UInt64 BytesTranscoded) nameDetails = StringTranscoder._Transcode(Value);

      String name = nameDetails.Value!;
      UInt64 transcodedFromName = nameDetails.BytesTranscoded;
      Int32 factorsOffset = (Int32)transcodedFromName;

      (Single Value, UInt64 BytesTranscoded) metallicDetails = SingleTranscoder._Transcode(Value.Slice(factorsOffset));
      Single metallicFactor = metallicDetails.Value;
      UInt64 transcodedToFromMetallic = metallicDetails.BytesTranscoded;

      (Single Value, UInt64 BytesTranscoded) roughnessDetails = SingleTranscoder._Transcode(Value.Slice(factorsOffset + sizeof(Single)));
      Single roughnessFactor = roughnessDetails.Value;
      UInt64 transcodedToFromRough = roughnessDetails.BytesTranscoded;

      (IColour Value, UInt64 BytesTranscoded) colourDetails = IColourTranscoder._Transcode(Value.Slice(factorsOffset + _BaseColorFactorOffset));
      IColour baseColor = colourDetails.Value;
      UInt64 transcodedToFromColour = colourDetails.BytesTranscoded;

      // The total consumed is the name length plus the whole fixed segment, whatever the colour
      // took of the room reserved for it, so that reading ends where writing did.
      return (GLTFv2.GetPBRMetallicRoughness(baseColor, metallicFactor, roughnessFactor, name), transcodedFromName + _FixedSegmentByteLength);
    }

    internal static UInt64 _EvalBytesToRead(ReadOnlySpan<Byte> Value)
    {
      // Only the string's length is needed here, so callers may pass just the string header; the
      // fixed segment is added without being read.
      return StringTranscoder._EvalBytesToRead(Value) + _FixedSegmentByteLength;
    }

    internal static UInt64 _EvalBytesToWrite(IPBRMetallicRoughness Value)
    {
      return StringTranscoder._EvalBytesToWrite(Value.Name) + _FixedSegmentByteLength;
    }
    #endregion

    #region IBFTranscoder
    public UInt64 EvalBytesToRead([NotNull] ReadOnlySpan<Byte> Value)
    {
      // Only the first _HeaderByteLength bytes are passed on, and a shorter span throws at Slice.
      return _EvalBytesToRead(Value.AssertArgumentNotNull().Slice(0, _HeaderByteLength));
    }

    public UInt64 EvalBytesToWrite([NotNull] Object Value)
    {
      return Value.AssertArgumentNotNull() is IPBRMetallicRoughness actualValue
        ? _EvalBytesToWrite(actualValue)
        : ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperation,
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.UnsupportedType, Value.GetType()));
    }
    #endregion

    #region IBTranscoder
    public Byte[] Transcode([NotNull] IPBRMetallicRoughness Value)
    {
      Byte[] arrayValue = new Byte[_EvalBytesToWrite(Value.AssertArgumentNotNull())];

      // The array's length already is the full encoded length that _Transcode needs to find the
      // name's share.
      _Transcode(Value, arrayValue, (UInt64)arrayValue.Length);

      return arrayValue;
    }

    public UInt64 Transcode([NotNull] IPBRMetallicRoughness Value, [NotNull] Span<Byte> Target)
    {
      UInt64 transcodedLength = _EvalBytesToWrite(Value.AssertArgumentNotNull());

      _Transcode(Value, Target.AssertArgumentNotNull().Slice(0, (Int32)transcodedLength), transcodedLength);

      return transcodedLength;
    }

    public (IPBRMetallicRoughness Value, UInt64 BytesRead) Transcode([NotNull] ReadOnlySpan<Byte> Value)
    {
      // Checks the full required length against the span before decoding, so a truncated block
      // throws an argument error instead of failing partway through.
      if (_EvalBytesToRead(Value.AssertArgumentNotNull().Slice(0, _HeaderByteLength)) > (UInt64)Value.Length)
      {
        ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.IncorrectLength, nameof(Value)));
      }

      return _Transcode(Value);
    }
    #endregion
  }
}
