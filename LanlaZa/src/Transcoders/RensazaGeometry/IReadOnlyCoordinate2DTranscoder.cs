/*
 * Converts a two-dimensional coordinate to and from a fixed 8-byte block, with X as a Single at
 * offset 0 and Y at offset 4. Because the size never depends on the content, the size methods
 * return the constant without reading any data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaGeometry.Factories;
using RensazaGeometry.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;

namespace LanlaZa.Transcoders.RensazaGeometry
{
  internal sealed class IReadOnlyCoordinate2DTranscoder : IByteTranscoder<IReadOnlyCoordinate2D>
  {
    #region Type Specific Members
    /// <summary>
    /// Reads and writes slice with these constants together, so this must equal twice
    /// _PlaneByteLength, and _YPlaneOffset must equal _PlaneByteLength.
    /// </summary>
    internal const Byte _ByteLength = 8; // X Plane and Y Plane

    internal const Byte _PlaneByteLength = SingleTranscoder._ByteLength; // float

    internal const Byte _XPlaneOffset = 0;
    internal const Byte _YPlaneOffset = 4;
    #endregion

    #region General
    /// <summary>
    /// Returns the constant length; the byte counts from the Single writers are not used.
    /// </summary>
    internal static UInt64 _Transcode([NotNull] IReadOnlyCoordinate2D Value, [NotNull] Span<Byte> Target)
    {
      SingleTranscoder._Transcode(Value.X, Target.Slice(_XPlaneOffset, _PlaneByteLength));
      SingleTranscoder._Transcode(Value.Y, Target.Slice(_YPlaneOffset, _PlaneByteLength));

      return _ByteLength;
    }

    internal static (IReadOnlyCoordinate2D Value, UInt64 BytesTranscoded) _Transcode([NotNull] ReadOnlySpan<Byte> Value)
    {
      (Single x, _) = SingleTranscoder._Transcode(Value.Slice(_XPlaneOffset, _PlaneByteLength));
      (Single y, _) = SingleTranscoder._Transcode(Value.Slice(_YPlaneOffset, _PlaneByteLength));

      return (Geometry.GetReadOnlyCoordinate2D(x, y), _ByteLength);
    }

    /// <summary>
    /// Value is not examined here; only the public members check length.
    /// </summary>
    internal static Byte _EvalBytesToRead(ReadOnlySpan<Byte> Value)
    {
      return _ByteLength;
    }

    internal static UInt64 _EvalBytesToWrite()
    {
      return _ByteLength;
    }
    #endregion

    #region IByteTranscoder
    public UInt64 EvalBytesToRead([NotNull] ReadOnlySpan<Byte> Value)
    {
      // Only a minimum is enforced, so longer spans pass, since just the first 8 bytes belong to
      // the coordinate.
      if (Value.AssertArgumentNotNull().Length < _ByteLength)
      {
        ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.IncorrectLength, nameof(Value)));
      }

      return _ByteLength;
    }

    public UInt64 EvalBytesToWrite([NotNull] Object Value)
    {
      return Value.AssertArgumentNotNull() is IReadOnlyCoordinate2D
        ? _EvalBytesToWrite()
        : ThrowHelper.Throw(ExceptionTypeTarget.InvalidOperation,
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.UnsupportedType, Value.GetType()));
    }
    #endregion

    #region IByteTranscoder
    public Byte[] Transcode([NotNull] IReadOnlyCoordinate2D Value)
    {
      Byte[] arrayValue = new Byte[_ByteLength];

      // This goes through the public overload, so the null check on Value happens there.
      Transcode(Value, arrayValue);

      return arrayValue;
    }

    public UInt64 Transcode([NotNull] IReadOnlyCoordinate2D Value, [NotNull] Span<Byte> Target)
    {
      return _Transcode(Value.AssertArgumentNotNull(), Target.AssertArgumentNotNull().Slice(0, _ByteLength));
    }

    public (IReadOnlyCoordinate2D Value, UInt64 BytesRead) Transcode([NotNull] ReadOnlySpan<Byte> Value)
    {
      // A span shorter than 8 bytes throws at Slice before any decoding.
      return _Transcode(Value.AssertArgumentNotNull().Slice(0, _ByteLength));
    }
    #endregion
  }
}
