/*
 * Converts a glTF material to and from a compact byte layout, and reports how many bytes each
 * direction needs. The layout starts with a flags field that records which of three nullable
 * properties are present: the name, the PBR metallic-roughness block and the emissive factor. Only
 * the present ones follow, in that fixed order, then the alpha mode, the alpha cutoff and the
 * double-sided flag. The public IByteTranscoder members check arguments and size the span, then
 * call the static _Transcode and _Eval methods. Reading and writing must visit sections in the
 * same order, and each size method must agree with what its matching _Transcode writes or reads.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using RensazaCommon.ObjectModel.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Interfaces;
using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Specification.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.RensazaCommon.ObjectModel;
using LanlaZa.Transcoders.RensazaGLTF.Version2.Specification.Enums;
using LanlaZa.Transcoders.System;

namespace LanlaZa.Transcoders.RensazaGLTF.Version2.Specification
{
  /// <summary>
  /// Holds no instance state, because the sub-transcoders and lengths are all static, so one
  /// instance can be reused for any number of materials.
  /// </summary>
  internal sealed class IMaterialTranscoder : IByteTranscoder<IMaterial>
  {
    /// <summary>
    /// Encodes the MaterialNullableProperties bit set that tells the reader which optional sections
    /// follow the flags field.
    /// </summary>
    private static readonly IByteTranscoder<MaterialNullableProperties> _FlagTranscoder = new EnumTranscoder<MaterialNullableProperties>();
    private static readonly IByteTranscoder<AlphaMode> _AlphaModeTranscoder = new EnumTranscoder<AlphaMode>();

    private static readonly Byte _NullablesFlagByteLength = EnumTranscoder<MaterialNullableProperties>._ByteLength;
    /// <summary>
    /// Static initializers run in textual order, so this must stay below _AlphaModeTranscoder,
    /// which it calls; if moved above it, it would find that field still null.
    /// </summary>
    private static readonly Byte _FixedPropertiesByteLength = _GetFixedPropertiesByteLength();
    /// <summary>
    /// This is the smallest possible encoded material: the flags plus the three always-present
    /// properties, with every optional section absent.
    /// </summary>
    private static readonly Byte _HeaderByteLength = (Byte)(_NullablesFlagByteLength + _FixedPropertiesByteLength);

    private static Byte _GetFixedPropertiesByteLength()
    {
      // The alpha mode width comes from its enum transcoder rather than a constant, and C# gives 4
      // bytes for the Single cutoff and 1 for the Boolean.
      return (Byte)(_AlphaModeTranscoder.EvalBytesToWrite(default(AlphaMode)) + // AlphaMode
                    sizeof(Single) + // AlphaCutoff
                    sizeof(Boolean)); // DoubleSided
    }

    #region General

    /// <summary>
    /// Decodes a material from the start of Value. current is an absolute offset into Value, and
    /// each TrackTranscodeBytes result replaces it, so after every step it points at the next
    /// section. Optional sections are read only when their flag bit is set, in the writer's order,
    /// and the final offset is returned as the total consumed.
    /// </summary>
    internal static (IMaterial Value, UInt64 BytesTranscoded) _Transcode(ReadOnlySpan<Byte> Value)
    {
      (MaterialNullableProperties Nullables, UInt64 BytesTranscoded) flagSection
        = _FlagTranscoder.Transcode(Value.Slice(0, _NullablesFlagByteLength));

      MaterialNullableProperties nullables = flagSection.Nullables;
      UInt64 current = flagSection.BytesTranscoded;

      String? name = null;
      IPBRMetallicRoughness? pbrMetallicRoughness = null;
      ISolidColour? emissiveFactor = null;

      if (nullables.HasFlag(MaterialNullableProperties.Name))
      {
        (String? Value, UInt64 BytesTranscoded) nameDetails = Utilities.TrackTranscodeBytes(StringTranscoder._Transcode(Value.Slice((Int32)current)), current);
        name = nameDetails.Value;
        current = nameDetails.BytesTranscoded;
      }

      if (nullables.HasFlag(MaterialNullableProperties.PbrMetallicRoughness))
      {
        (IPBRMetallicRoughness? Value, UInt64 BytesTranscoded) pbrDetails = Utilities.TrackTranscodeBytes(IPBRMetallicRoughnessTranscoder._Transcode(Value.Slice((Int32)current)), current);
        pbrMetallicRoughness = pbrDetails.Value;
        current = pbrDetails.BytesTranscoded;
      }

      if (nullables.HasFlag(MaterialNullableProperties.EmissiveFactor))
      {
        (ISolidColour Value, UInt64 BytesTranscoded) solidColour = Utilities.TrackTranscodeBytes(ISolidColourTranscoder._Transcode(Value.Slice((Int32)current)), current);
        emissiveFactor = solidColour.Value;
        current = solidColour.BytesTranscoded;
      }

      (AlphaMode AlphaMode, UInt64 BytesTranscoded) alphaModeDetails = Utilities.TrackTranscodeBytes(_AlphaModeTranscoder.Transcode(Value.Slice((Int32)current)), current);
      AlphaMode AlphaMode = alphaModeDetails.AlphaMode;
      current = alphaModeDetails.BytesTranscoded;

      (Single AlphaCutoff, UInt64 BytesTranscoded) alphaCutoffDetails = Utilities.TrackTranscodeBytes(SingleTranscoder._Transcode(Value.Slice((Int32)current)), current);
      Single AlphaCutoff = alphaCutoffDetails.AlphaCutoff;
      current = alphaCutoffDetails.BytesTranscoded;

      (Boolean DoubleSided, UInt64 BytesTranscoded) doubleSidedDetails = Utilities.TrackTranscodeBytes(BooleanTranscoder._Transcode(Value.Slice((Int32)current)), current);
      Boolean DoubleSided = doubleSidedDetails.DoubleSided;
      current = doubleSidedDetails.BytesTranscoded;

      // Optional properties whose flag was clear reach the factory as null.
      return (GLTFv2.GetMaterial(pbrMetallicRoughness, emissiveFactor, AlphaMode, AlphaCutoff, DoubleSided, name), current);
    }

    /// <summary>
    /// Writes Value into Target and returns the bytes written. The counter starts past the flags
    /// field because the flags are known only after the optional properties have been examined;
    /// those leading bytes stay unwritten until the optional block is done.
    /// </summary>
    internal static UInt64 _Transcode(IMaterial Value, Span<Byte> Target)
    {
      UInt64 byteLength;
      UInt64 transcodeCounter = _NullablesFlagByteLength;

      // encode nullables
      MaterialNullableProperties nullableProperties = MaterialNullableProperties.None;

      if (Value.Name is not null)
      {
        nullableProperties |= MaterialNullableProperties.Name;

        // The length is computed once and used both by the string writer and to advance the
        // counter, so the two cannot disagree.
        byteLength = StringTranscoder._EvalBytesToWrite(Value.Name);
        StringTranscoder._Transcode(Value.Name, Target.Slice((Int32)transcodeCounter), byteLength);

        transcodeCounter += byteLength;
      }

      if (Value.PbrMetallicRoughness is not null)
      {
        nullableProperties |= MaterialNullableProperties.PbrMetallicRoughness;

        byteLength = IPBRMetallicRoughnessTranscoder._EvalBytesToWrite(Value.PbrMetallicRoughness);
        IPBRMetallicRoughnessTranscoder._Transcode(Value.PbrMetallicRoughness, Target.Slice((Int32)transcodeCounter), byteLength);

        transcodeCounter += byteLength;
      }

      if (Value.EmissiveFactor is not null)
      {
        nullableProperties |= MaterialNullableProperties.EmissiveFactor;

        // Unlike the two blocks above, the emissive writer returns its own length, which advances
        // the counter directly.
        transcodeCounter += ISolidColourTranscoder._Transcode(Value.EmissiveFactor, Target.Slice((Int32)transcodeCounter));
      }

      // Fills the reserved leading bytes now that every present bit is known; the reader depends
      // on this field coming first.
      _FlagTranscoder.Transcode(nullableProperties, Target.Slice(0, (Int32)_NullablesFlagByteLength));

      // write Alpha Mode
      transcodeCounter += _AlphaModeTranscoder.Transcode(Value.AlphaMode, Target.Slice((Int32)transcodeCounter));

      // write Alpha Cutoff
      transcodeCounter += SingleTranscoder._Transcode(Value.AlphaCutoff, Target.Slice((Int32)transcodeCounter));

      // write Double Sided
      transcodeCounter += BooleanTranscoder._Transcode(Value.DoubleSided, Target.Slice((Int32)transcodeCounter));

      return transcodeCounter;
    }

    /// <summary>
    /// Sums the encoded length from the flags and the length each present optional section reports,
    /// then adds the fixed tail; nothing is decoded into objects. It must count the same sections
    /// _Transcode reads.
    /// </summary>
    internal static UInt64 _EvalBytesToRead(ReadOnlySpan<Byte> Value)
    {
      (MaterialNullableProperties Nullables, UInt64 BytesTranscoded) flagSection
        = _FlagTranscoder.Transcode(Value.Slice(0, _NullablesFlagByteLength));

      MaterialNullableProperties nullables = flagSection.Nullables;
      UInt64 byteLength = flagSection.BytesTranscoded;

      if (nullables.HasFlag(MaterialNullableProperties.Name))
      {
        byteLength += StringTranscoder._EvalBytesToRead(Value.Slice((Int32)byteLength));
      }
      
      if (nullables.HasFlag(MaterialNullableProperties.PbrMetallicRoughness))
      {
        byteLength += IPBRMetallicRoughnessTranscoder._EvalBytesToRead(Value.Slice((Int32)byteLength));
      }

      if (nullables.HasFlag(MaterialNullableProperties.EmissiveFactor))
      {
        byteLength += ISolidColourTranscoder._EvalBytesToRead(Value.Slice((Int32)byteLength));
      }

      byteLength += _FixedPropertiesByteLength;

      return byteLength;
    }

    internal static UInt64 _EvalBytesToWrite(IMaterial Value)
    {
      // Starting from the header length leaves only the optional sections to add, so a material
      // with all three null encodes to exactly _HeaderByteLength bytes.
      UInt64 byteLength = _HeaderByteLength;

      if (Value.Name is not null)
      {
        byteLength += StringTranscoder._EvalBytesToWrite(Value.Name);
      }

      if (Value.PbrMetallicRoughness is not null)
      {
        byteLength += IPBRMetallicRoughnessTranscoder._EvalBytesToWrite(Value.PbrMetallicRoughness);
      }

      if (Value.EmissiveFactor is not null)
      {
        byteLength += ISolidColourTranscoder._EvalBytesToWrite(Value.EmissiveFactor);
      }

      return byteLength;
    }

    #endregion

    #region IBFTranscoder
    public UInt64 EvalBytesToRead([NotNull] ReadOnlySpan<Byte> Value)
    {
      // Rejects spans shorter than the smallest possible material before any section is examined.
      if (Value.AssertArgumentNotNull().Length < _HeaderByteLength)
      {
        ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.IncorrectLength, nameof(Value)));
      }

      return _EvalBytesToRead(Value);
    }

    public UInt64 EvalBytesToWrite([NotNull] Object Value)
    {
      return Value.AssertArgumentNotNull() is IMaterial actualValue
        ? _EvalBytesToWrite(actualValue)
        : ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperation,
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.UnsupportedType, Value.GetType()));
    }
    #endregion

    #region IBTranscoder
    public Byte[] Transcode([NotNull] IMaterial Value)
    {
      Value.AssertArgumentNotNull();

      // The array is sized exactly, so _Transcode fills it with no slack.
      Byte[] arrayValue = new Byte[_EvalBytesToWrite(Value)];

      _Transcode(Value, arrayValue);

      return arrayValue;
    }

    public UInt64 Transcode([NotNull] IMaterial Value, [NotNull] Span<Byte> Target)
    {
      // Slicing Target to the computed length runs before anything is written, so a too-short
      // Target throws first; it also keeps the writes within this material's bytes.
      return _Transcode(Value.AssertArgumentNotNull(), Target.AssertArgumentNotNull().Slice(0, (Int32)_EvalBytesToWrite(Value)));
    }

    public (IMaterial Value, UInt64 BytesRead) Transcode([NotNull] ReadOnlySpan<Byte> Value)
    {
      // Trims the span to this material's length first, so nested decoders cannot run into the
      // bytes that follow it.
      return _Transcode(Value.AssertArgumentNotNull().Slice(0, (Int32)_EvalBytesToRead(Value)));
    }
    #endregion
  }
}
