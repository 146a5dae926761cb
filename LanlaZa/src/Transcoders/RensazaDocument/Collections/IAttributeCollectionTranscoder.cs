using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using RensazaCommon.Exceptions;
using RensazaCommon.Extensions.System;
using RensazaCommon.Extensions.System.Globalization;
using RensazaCommon.Extensions.System.Threading.Tasks;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Utilities.Interfaces;
using RensazaDocument.Interfaces;

using LanlaZa.Factories;
using LanlaZa.Rensaza;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.System;

namespace LanlaZa.Transcoders.RensazaDocument.Collections
{
    internal sealed class IAttributeCollectionTranscoder : IByteTranscoder<ICollection<IAttribute>>
    {
        #region Instance

        #region Methods

        [SuppressMessage("ReSharper", "UnusedVariable")]
        private static (ulong ByteLength, (IAttribute ByteLengthsKey, AttributeByteLengths Value)[] ByteLengths) _GetByteLengthValues(ICollection<IAttribute> Value,
            (IAttribute ByteLengthsKey, AttributeByteLengths Value)[]? ByteLengthsBuffer = null)
        {
            // Parallel workers add their lengths to one shared total, so the sum is taken under
            // this lock to keep the additions from racing.
            var ByteLengthTotalResultLock = new object();
            var ByteLengthTotalResult = 0UL;

            if (Value.Count > 0)
            {
                // Callers normally pass a rented buffer, which may be longer than Value.Count;
                // only the first Count slots are filled and read.
                if (ByteLengthsBuffer is null)
                    ByteLengthsBuffer = new (IAttribute ByteLengthsKey, AttributeByteLengths Value)[Value.Count];

                // A single element is measured inline, because starting Parallel.ForEach for one
                // item costs more than the work itself.
                if (Value.Count > 1)
                    Parallel.ForEach(Value, (Element, State, Index) =>
                    {
                        // The ForEach index places each element's lengths at the same position as
                        // its enumeration order, so the write pass emits elements in that order.
                        ByteLengthsBuffer[Index] = (Element, new AttributeByteLengths(Element));
                        lock (ByteLengthTotalResultLock)
                            ByteLengthTotalResult += ByteLengthsBuffer[Index].Value.TotalByteLength;
                    });
                else
                {
                    var Element = Value.First();
                    ByteLengthsBuffer[0] = (Element, new AttributeByteLengths(Element));
                    ByteLengthTotalResult += ByteLengthsBuffer[0].Value.TotalByteLength;
                }
            }

            // The total excludes the 8-byte header. For example, two attributes of 20 and 30 bytes
            // return 50, and the caller adds 8 to get 58.
            return (ByteLengthTotalResult, ByteLengthsBuffer);
        }

        /// <summary>
        /// Serializes <paramref name="Value"/> and stores the result in <paramref name="Target"/>. Returns the number of
        /// bytes that were written to <paramref name="Target"/>.
        /// 
        /// <paramref name="Target"/> must be have a length equal to or greater than the number of bytes required to
        /// serialize <paramref name="Value"/>. You can get that value using one of the <see cref="EvalBytesToWrite"/>
        /// methods.
        /// </summary>
        /// <param name="Value"> The instance you want to serialize. </param>
        /// <param name="Target"> The destination you want the serialized bytes to go. </param>
        /// <returns> The number of bytes written to <paramref name="Target"/>. </returns>
        /// <exception cref="InvalidOperationException"> <paramref name="Value"/>'s elements are null. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/>'s contains a name that is null, empty or consists of spaces.
        /// </exception>
        internal static ulong _Transcode([SuppressMessage("ReSharper", "UnusedVariable")] [NotNull] ICollection<IAttribute> Value,
            [SuppressMessage("ReSharper", "EventParameterNotUsed")] [NotNull] Span<byte> Target,
            (ulong ByteLength, (IAttribute ByteLengthsKey, AttributeByteLengths Value)[] ByteLengths)?
                ByteLengthReference = null)
        {
            var TotalBytesWritten = 0UL;

            // Without precomputed lengths, the elements are measured here. The public overloads
            // pass their measurements in so the collection is measured only once.
            if (!ByteLengthReference.HasValue)
            {
                var ByteLength = (ulong)IAttributeCollectionTranscoder._HeaderByteLength;
                var ByteLengths = Array.Empty<(IAttribute ByteLengthsKey, AttributeByteLengths Value)>();

                if (Value.Count > 0)
                {
                    try
                    {
                        // The rented buffer is returned in the finally block, even when measuring
                        // or encoding throws.
                        ByteLengths = MicrosoftMemory.RentBuffer<(IAttribute, AttributeByteLengths)>(Value.Count);

                        (ByteLength, ByteLengths) = _GetByteLengthValues(Value, ByteLengths);

                        // The header stores the full size including its own 8 bytes, so the
                        // measured body length is increased by _HeaderByteLength.
                        TotalBytesWritten = _TranscodeValueCollection(Value, Target,
                            ByteLength + IAttributeCollectionTranscoder._HeaderByteLength, ByteLengths);
                    }
                    finally
                        { MicrosoftMemory.ReturnBuffer(ByteLengths); }
                }
                else
                    TotalBytesWritten = _TranscodeValueCollection(Value, Target, ByteLength, ByteLengths);
            }
            else
            {
                // Precomputed lengths also exclude the header, so 8 (the header size) is added to
                // get the total that is written into the header.
                TotalBytesWritten =
                    _TranscodeValueCollection(Value, Target, ByteLengthReference.Value.ByteLength + _HeaderByteLength,
                        ByteLengthReference.Value.ByteLengths);
            }

            return TotalBytesWritten;
        }

        /// <summary>
        /// Deserializes <paramref name="Value"/> into a new instance of <typeparamref name="TCollection"/> and returns 
        /// it alongside the total count measured in bytes that <paramref name="Value"/> was deserialized from.
        /// </summary>
        /// <param name="Value"> The bytes you want to deserialize. </param>
        /// <param name="ResultContainer">
        /// Passing this parameter can avoid creating a new instance of <typeparamref name="TCollection"/> for the
        /// deserialized value.
        /// <br/><br/>
        /// 
        /// WARNING: The deserialize value will still be appended to the contents of this instance, so if you
        /// want the value of <paramref name="ResultContainer"/> itself to be the deserialized value, it
        /// must be empty before calling this method.
        /// </param>
        /// <exception cref="InvalidDataException"> There are problems deserializing the bytes. </exception>
        internal static (TCollection CollectionResult, ulong ByteLength) _Transcode<TCollection>(
            [SuppressMessage("ReSharper", "UnusedVariable")] [NotNull] ReadOnlySpan<byte> Value,
            [SuppressMessage("ReSharper", "EventParameterNotUsed")] TCollection? ResultContainer = null)
            where TCollection : class, ICollection<IAttribute>, new()
        {
            // The header value counts its own 8 bytes, so a valid empty collection reads as 8, not
            // 0.
            var BytesToRead = _EvalBytesToRead(Value);

            var ValueResult = ResultContainer ?? new TCollection();
            var ValueResultLock = new object();
            // Reading starts after the header. For a header value of 58, bytes 8 through 57 hold
            // the elements.
            ulong TotalBytesRead = IAttributeCollectionTranscoder._HeaderByteLength;

            if (BytesToRead > 0UL)
            {
                var Tasks = new List<Task>();

                // Each pass reads one element's length prefix and moves the cursor forward by that
                // length. The loop ends when the cursor reaches the size given in the header.
                while (BytesToRead > TotalBytesRead)
                {
                    var ChunkStart = (int)TotalBytesRead;
                    var ChunkValue = Value.Slice(ChunkStart);

                    // The element length must be at least 1 so the loop always advances. It may
                    // not run past the span, past the header's total, or beyond uint range.
                    var ByteLength = (uint)IAttributeTranscoder._EvalBytesToRead(ChunkValue)
                        .CheckRangeThrow(1UL, Math.Min(Math.Min((ulong)ChunkValue.Length, BytesToRead - TotalBytesRead),
                            uint.MaxValue));

                    // Each element's bytes are copied into their own rented buffer, because a span
                    // cannot be captured by the task lambda.
                    var ReadBuffer = MicrosoftMemory.RentBuffer<byte>(ByteLength);

                    try
                    {
                        ChunkValue.Slice(0, (int)ByteLength).CopyTo(ReadBuffer);

                        // Elements are decoded concurrently, so their order in ValueResult follows
                        // completion order rather than their order in the byte stream.
                        Tasks.Add(Task.Run(() =>
                        {
                            try
                            {
                                var (Element, _) = _AttributeTranscoder.Transcode(ReadBuffer);
                                // The target collection, such as List or HashSet, is not
                                // thread-safe, so each add happens under the lock.
                                lock (ValueResultLock)
                                    ValueResult.Add(Element);
                            }
                            finally
                                { MicrosoftMemory.ReturnBuffer(ReadBuffer); }
                        }));
                        
                        TotalBytesRead += ByteLength;
                    }
                    catch
                    {
                        // If copying or scheduling fails before the task owns the buffer, the
                        // buffer is returned here so it is not leaked. After the task is
                        // scheduled, the task returns it.
                        MicrosoftMemory.ReturnBuffer(ReadBuffer);
                        throw;
                    }
                }

                // Every decode task must finish before the collection is returned. A failing
                // task's exception surfaces from this call.
                Tasks.WaitAll();
                Tasks.Clear();


                Tasks.TrimExcess();
            }

            // The byte count returned includes the 8-byte header.
            return (ValueResult, TotalBytesRead);
        }

        #endregion

        #region Private Implementation

        private const byte _HeaderByteLength = 8;

        private static readonly IByteTranscoder<IAttribute> _AttributeTranscoder = Transcoder.GetIAttributeTranscoder();

        /// <summary>
        /// The first 8 bytes are read as the header value, which is the full encoded size including
        /// the header.
        /// </summary>
        internal static ulong _EvalBytesToRead([SuppressMessage("ReSharper", "UnusedVariable")] [NotNull]
            ReadOnlySpan<byte> Value) => UInt64Transcoder._Transcode(Value).Item1;

        /// <summary>
        /// This gives the same total as the header written by _Transcode: the 8-byte header plus
        /// the sum of each element's size. An empty collection returns 8.
        /// </summary>
        internal static ulong _EvalBytesToWrite([SuppressMessage("ReSharper", "UnusedVariable")] [NotNull]
            ICollection<IAttribute> Value) => Value.Count > 0 ?
            Value.Count > 1 ?
                Value.AsParallel().Aggregate((ulong)_HeaderByteLength,
                    (x, y) => x + IAttributeTranscoder._EvalBytesToWrite(y.AssertArgumentNotNull())) :
            _AttributeTranscoder.EvalBytesToWrite(Value.First()) + _HeaderByteLength :
            _HeaderByteLength;

        [SuppressMessage("ReSharper", "UnusedVariable")]
        internal static ulong _TranscodeValueCollection([NotNull] ICollection<IAttribute> Value, [NotNull] Span<byte> Target,
            ulong TotalByteLength, (IAttribute ByteLengthsKey, AttributeByteLengths Value)[] ByteLengths)
        {
            // The header is written first, at offset 0. The elements follow starting at offset 8.
            var HeaderBytesWritten = UInt64Transcoder._Transcode(TotalByteLength, Target);
            var AttributeCount = Value.Count;

            if (AttributeCount > 1)
            {
                // The elements are encoded into a scratch buffer sized to the body, which is the
                // total minus the 8-byte header. Parallel tasks cannot capture the Target span.
                var Length = (int)TotalByteLength - (int)_HeaderByteLength;
                
                var WriteBuffer = Array.Empty<byte>();
                try
                {
                    WriteBuffer = MicrosoftMemory.RentBuffer<byte>(Length);

                    var Tasks = new Task[AttributeCount];
                    var ByteOffset = 0UL;
                    var WriteBufferMemory = new Memory<byte>(WriteBuffer, 0, Length);

                    for (var i = 0UL; i < (ulong)AttributeCount; ++i)
                    {
                        // Each task's offset is the running sum of the earlier element lengths.
                        // With lengths 20 and 30, the second element starts at offset 20.
                        var TaskByteOffset = (int)ByteOffset;
                        var TaskByteLengths = ByteLengths[i];
                        
                        Tasks[i] = Task.Run(() => IAttributeTranscoder._Transcode(TaskByteLengths.ByteLengthsKey,
                            WriteBufferMemory.Slice(TaskByteOffset).Span, 
                            TaskByteLengths.Value.NameByteLength, TaskByteLengths.Value.ValueAssemblyQualifiedNameByteLength));

                        ByteOffset += TaskByteLengths.Value.TotalByteLength;
                    }
                    // All elements must be encoded before the scratch buffer is copied into
                    // Target.
                    Task.WaitAll(Tasks);

                    // The body is placed directly after the header in Target.
                    WriteBufferMemory.Span.Slice(0, (int)ByteOffset).CopyTo(Target.Slice((int)IAttributeCollectionTranscoder._HeaderByteLength, (int)ByteOffset));
                    HeaderBytesWritten += ByteOffset;
                }
                 finally
                    { MicrosoftMemory.ReturnBuffer(WriteBuffer); }
            }
            else if (AttributeCount > 0)
            {
                // A single element is encoded straight into Target after the header, with no
                // scratch buffer or task.
                HeaderBytesWritten += IAttributeTranscoder._Transcode(ByteLengths[0].ByteLengthsKey,
                    Target.Slice(IAttributeCollectionTranscoder._HeaderByteLength), 
                    ByteLengths[0].Value.NameByteLength, ByteLengths[0].Value.ValueAssemblyQualifiedNameByteLength);
            }

            return HeaderBytesWritten;
        }
        #endregion
        #endregion
        #region IByteTranscoder<ICollection<IAttribute>>

        /// <summary>
        /// Eval the byte count required to deserialize an instance from <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value"> The bytes you want to evaluate. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="Value"/> is a span of nulls. </exception>
        /// <exception cref="FormatException">
        /// <paramref name="Value"/> is an invalid input for deserialization.
        /// </exception>
        public ulong EvalBytesToRead([SuppressMessage("ReSharper", "UnusedVariable")] [NotNull] ReadOnlySpan<byte> Value) =>
            IAttributeCollectionTranscoder._EvalBytesToRead(Value.AssertArgumentNotNull().Slice(0, (int)_HeaderByteLength));

        /// <summary>
        /// Eval the byte count required to serialize <paramref name="Value"/>.
        /// </summary>
        /// <param name="Value"> The instance you want to evaluate. </param>
        /// <exception cref="ArgumentNullException"> <paramref name="Value"/> is null. </exception>
        public ulong EvalBytesToWrite([NotNull] object Value) => Value.AssertArgumentNotNull() is ICollection<IAttribute> Result ?
            IAttributeCollectionTranscoder._EvalBytesToWrite(Result) : ThrowHelper
            .Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.ValueTypeInvalid, Value.GetType()));

        /// <summary>
        /// Serializes <paramref name="Value"/> and stores the result in the returned value. In addition to the bytes you
        /// requested, the returned value will also include the bytes of a little-endian unsigned 64-bit integer that
        /// represented the entire byte count of the returned value.
        /// </summary>
        /// <param name="Value"> The instance you want to serialize. </param>
        /// <exception cref="InvalidOperationException"> <paramref name="Value"/>'s elements are null. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/>'s contains a name that is null, empty or consists of spaces.
        /// </exception>
        /// <exception cref="OutOfMemoryException"> <paramref name="Value"/> is too large to serialize at once. </exception>
        public byte[] Transcode([NotNull] ICollection<IAttribute> Value)
        {
            var ByteLengths = Array.Empty<(IAttribute ByteLengthsKey, AttributeByteLengths Value)>();
            try
            {
                ByteLengths = MicrosoftMemory.RentBuffer<(IAttribute, AttributeByteLengths)>(Value.AssertArgumentNotNull().Count);

                var ByteLengthValues = _GetByteLengthValues(Value, ByteLengths);

                // The result array is exactly the measured body plus the 8-byte header.
                var Result = new byte[ByteLengthValues.ByteLength + _HeaderByteLength];
                _Transcode(Value, Result, ByteLengthValues);
                
                return Result;
            }
            finally
                { MicrosoftMemory.ReturnBuffer(ByteLengths); }
        }

        /// <summary>
        /// Serializes <paramref name="Value"/> and stores the result in <paramref name="Target"/>. Returns the number of
        /// bytes that were written to <paramref name="Target"/>.
        /// 
        /// <paramref name="Target"/> must be have a length equal to or greater than the number of bytes required to
        /// serialize <paramref name="Value"/>. You can get that value using <see cref="EvalBytesToWrite(object)"/>.
        /// </summary>
        /// <param name="Value"> The instance you want to serialize. </param>
        /// <param name="Target"> The destination you want the serialized bytes to go. </param>
        /// <returns> The number of bytes written to <paramref name="Target"/>. </returns>
        /// <exception cref="InvalidOperationException"> <paramref name="Value"/>'s elements are null. </exception>
        /// <exception cref="FormatException"> 
        /// <paramref name="Value"/>'s contains a name that is null, empty or consists of spaces.
        /// </exception>
        public ulong Transcode([NotNull] ICollection<IAttribute> Value, [NotNull] Span<byte> Target)
        {
            var ByteLengths = Array.Empty<(IAttribute ByteLengthsKey, AttributeByteLengths Value)>();
            try
            {
                ByteLengths = MicrosoftMemory.RentBuffer<(IAttribute, AttributeByteLengths)>(Value.AssertArgumentNotNull().Count);

                var (BytesToWrite, ByteLengthValues) = _GetByteLengthValues(Value, ByteLengths);
            
                // Target is cut to exactly the required size, so a Target that is too short throws
                // here before anything is written.
                return _Transcode(Value, Target.AssertArgumentNotNull().Slice(0, (int)(BytesToWrite + _HeaderByteLength)),
                    (BytesToWrite, ByteLengthValues));
            }
            finally
                {MicrosoftMemory.ReturnBuffer(ByteLengths);}
        }

        /// <summary>
        /// Deserializes <paramref name="Value"/> into a new instance of <see cref="ICollection{T}"/> containing 
        /// <see cref="IAttribute"/> and returns it alongside the total count measured in bytes that <paramref name="Value"/>
        /// was deserialized from.
        /// </summary>
        /// <param name="Value"> The bytes you want to deserialize. </param>
        /// <exception cref="InvalidDataException"> <paramref name="Value"/> contains invalid data for deserialization. </exception>
        /// <exception cref="OutOfMemoryException"> 
        /// <paramref name="Value"/> contains too many deserialized bytes to represent in memory at once.
        /// </exception>
        public (ICollection<IAttribute> Value, ulong BytesRead) Transcode([NotNull] ReadOnlySpan<byte> Value)
        {
            // The input is cut to the length given in the header, so any bytes after this
            // collection are ignored.
            var ValueResult = IAttributeCollectionTranscoder._Transcode<List<IAttribute>>(
                Value.AssertArgumentNotNull().Slice(0, (int)_EvalBytesToRead(Value)));
            
            return (ValueResult.CollectionResult, ValueResult.ByteLength);
        }

        #endregion
    }
}
