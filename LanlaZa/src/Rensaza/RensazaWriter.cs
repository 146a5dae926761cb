/*
 * Serialises a document to a stream in one pass with two back-patches: a header (file type bytes,
 * assembly version bytes, a file-size placeholder and the document's metadata), then a component
 * map with placeholder markers for every element, then the components themselves, written by
 * parallel tasks. Each task encodes outside any lock, appends under the stream lock and passes the
 * offset and length it got to a consumer that updates the map under the map lock. Once all tasks
 * finish, the map is rewritten at its first offset and the final stream length goes into the
 * placeholder. Failures are gathered in a queue and reported through the progress-complete event
 * as one exception, not thrown.
 */
using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Enums;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Concurrency;
using RensazaCommon.Concurrency.Interfaces;
using RensazaCommon.Extensions.System.Collections.Generic;
using RensazaCommon.ObjectModel.Memory;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using RensazaDocument.Interfaces;
using LanlaZa.IO.Interfaces;
using LanlaZa.Factories;
using LanlaZa.Rensaza.Interfaces;

namespace LanlaZa.Rensaza
{
    // TOTAL PROGRESS HANDLING
    // 
    //  0.01        : _WriteFileType
    //  0.01        : _WriteAssemblyVersion
    //  0.01        : _InitialiseFileSize
    //  0.02        : _WriteMetadata
    //  _           : Dynamic components written via _WriteComponents
    //  0.05        : _InitialiseComponentMap
    //  0.01        : _WriteComponents
    //  0.08        : _FinaliseComponentMap
    //  0.01        : _FinaliseFileSize

    internal sealed class RensazaWriter<TStream> : AProgressEmitter<TStream, IOException>,
        IStreamWriter<IDocument, TStream> where TStream : Stream
    {
        // For inter-thread compound operations
        private readonly object _BufferedWriteLock = new object();
        /// <summary>
        /// Serialises map updates made by marker consumers, which may run on worker tasks at the
        /// same time.
        /// </summary>
        private readonly object _ComponentMapLock = new object();

        // push inserted during thread operation for set & single inspection 
        // after operation completed 
        private readonly ConcurrentQueue<Exception> _Exceptions = new ConcurrentQueue<Exception>();

        /// <summary>
        /// Guards _ProgressTotal, because the read-add-write in _IncrementLogProgress is not atomic
        /// and is reached from worker tasks.
        /// </summary>
        private readonly object _ProgressLock = new object();
        /// <summary>
        /// Running sum of progress fractions; it only grows while a progress subscriber exists,
        /// because both increment paths check for one first. The table above adds to 1.0: 0.03 +
        /// 0.02 + 0.05 + 0.8 + 0.01 + 0.08 + 0.01.
        /// </summary>
        private float _ProgressTotal;

        private IDocument _Source;
        private IRensazaComponentMap _ComponentMap;
        /// <summary>
        /// Offset where the map was first written with zero markers; _Finalise writes the filled-in
        /// map back over those bytes, so its encoded length must not change between the two writes
        /// or it would overwrite the components that follow.
        /// </summary>
        private long _ComponentMapPosition;
        /// <summary>
        /// Offset of the file-size placeholder, back-patched with the total stream length after
        /// everything else is written.
        /// </summary>
        private long _FileSizePosition;
        /// <summary>
        /// Share of each decorated element, 0.4 divided by the document's Count, credited in two
        /// halves. With a Count of 4, each element adds 0.1 in two steps of 0.05.
        /// </summary>
        private float _ComponentProgressWeight;
        /// <summary>
        /// Share of each contract mark item, 0.4 divided by the item count, credited once per item
        /// on top of its decorated-element share.
        /// </summary>
        private float _ContractMarkItemProgressWeight;

        /// <summary>
        /// Zero offset and zero length: the marker each map entry holds until its real section is
        /// known.
        /// </summary>
        private static readonly Int64SectionMarker _DefaultSectionMarker = new Int64SectionMarker(0L, 0L);

        public bool BinaryEncodingEnabled { get; set; } = true;

        public int StreamBufferLength { get; set; }

        public int DesiredIndentationSize { get; set; }

        public bool IndentationEnabled { get; set; }

        // write to stream
        public void Write([NotNull] IDocument Source, [NotNull] TStream Destination)
        {
            var Target = ThrowHelper.AssertArgumentNotNull(Destination, Assembly.GetExecutingAssembly(),
                "Destination", nameof(Write));

            _Source = ThrowHelper.AssertArgumentNotNull(Source, Assembly.GetExecutingAssembly(),
                "Source", nameof(Write));

            try
            {
                if (Target.CanWrite)
                {
                    InvokeOnProgressUpdated(0f);

                    // Back-patching the map and the file size needs Seek, so for a non-seekable
                    // destination the whole file is built in memory and copied across afterwards;
                    // the copy happens even when failures were recorded.
                    if (!Target.CanSeek) // write to memory stream then to stream
                    {
                        using (var stream = new MemoryStream())
                        {
                            _WriteToSeekable(stream);
                            stream.Position = 0L;
                            stream.CopyTo(Destination);
                        }
                    }
                    else _WriteToSeekable(Target);

                    // Failures from any stage, worker tasks included, are reported here as one
                    // AggregateException wrapped in an IOException, and in that case the
                    // destination is not flushed.
                    if (_Exceptions.IsEmpty)
                    {
                        Target.Flush();
                        InvokeOnProgressComplete(Target);
                    }
                    else _CompleteOnException(Target, new AggregateException(_Exceptions));
                }
                else _CompleteOnException(Target, new InvalidOperationException(
                    ThrowHelper.GetMessage(ReferenceType.Stream, ExceptionMessageTemplate.ReadOnly)));

            }
            finally { _Cleanup(); }
        }

        /// <summary>
        /// Runs in the finally block, so each Write call, whether it succeeds or fails, leaves no
        /// document, map, progress total or old failures behind. The position and weight fields are
        /// simply overwritten on the next run.
        /// </summary>
        private void _Cleanup()
        {
            _Source = null;
            _ComponentMap = null;
            _ProgressTotal = 0f;
            _Exceptions.Clear();
        }

        /// <summary>
        /// Wraps the cause in an IOException that names Write and delivers it as an Exception-type
        /// completion event.
        /// </summary>
        private void _CompleteOnException<TException>(TStream Destination, TException Exception)
            where TException : Exception
        {
            InvokeOnProgressComplete(Destination, EventType.Exception,
                new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                    nameof(Write)), Exception));
        }

        private void _IncrementLogProgress(float Progress, EventType Type = EventType.Normal,
            IOException Exception = null)
        {
           _ProgressTotal += Progress;
           InvokeOnProgressUpdated(_ProgressTotal, Type, Exception);
        }

        /// <summary>
        /// Single-threaded variant, used only before the parallel writes are queued and after
        /// Waiter.Wait returns.
        /// </summary>
        private void _IncrementProgress(float Progress, EventType Type = EventType.Normal,
            IOException Exception = null)
        {
            if (IsOnProgressUpdatedSubscribedTo()) _IncrementLogProgress(Progress, Type, Exception);
        }

        /// <summary>
        /// Used by _WriteComponents and by marker consumers, which may run on worker tasks while
        /// other tasks report progress.
        /// </summary>
        private void _ThreadSafeIncrementProgress(float Progress, EventType Type = EventType.Normal,
            IOException Exception = null)
        {
            if (IsOnProgressUpdatedSubscribedTo())
            {
                lock (_ProgressLock) _IncrementLogProgress(Progress, Type, Exception);
            }
        }

        /// <summary>
        /// Seeks to StartOffset, overwrites the bytes there with Value, then returns to the end so
        /// any later write appends instead of overwriting.
        /// </summary>
        private static void _Finalise<TValue, TTarget>(TTarget Target, TValue Value, long StartOffset) where TTarget : Stream
        {
            Target.Seek(StartOffset, SeekOrigin.Begin);
            _BufferedWrite(Target, Value);
            Target.Seek(0L, SeekOrigin.End);
        }

        /// <summary>
        /// Asks the transcoder for the exact encoded size, rents a buffer for that many bytes,
        /// transcodes into it and writes exactly BytesToWrite bytes.
        /// </summary>
        private static void _BufferedWrite<TValue, TTarget>(TTarget Target, TValue Value) where TTarget : Stream
        {
            var BytesToWrite = Transcoder.EvalBytesToWrite(typeof(TValue), Value);
            MicrosoftMemory.RentBuffer(BytesToWrite, Buffer =>
            {
                Transcoder.Transcode(Value, Buffer);
                Target.Write(Buffer, 0, (int)BytesToWrite);
            });
        }

        private void _QueueBufferedWriteOperation<TValue, TTarget>(TTarget Target,
            ITaskWaiter Waiter, TValue Value) where TTarget : Stream
        {
            Waiter.Run(() =>
            {
                var BytesToWrite = Transcoder.EvalBytesToWrite(typeof(TValue), Value);

                long Position = 0L;
                var Int32BytesToWrite = (int)BytesToWrite;

                MicrosoftMemory.RentBuffer(BytesToWrite, Buffer =>
                {
                    Transcoder.Transcode(Value, Buffer);
                    lock (_BufferedWriteLock)
                    {
                        Position = Target.Position;
                        Target.Write(Buffer, 0, Int32BytesToWrite);
                    }
                });
            });
        }

        /// <summary>
        /// Encoding runs outside the lock so tasks encode in parallel; only the read of Position
        /// and the write are locked together, so the captured offset is exactly where these bytes
        /// landed even when tasks interleave. The consumer then receives that offset and the
        /// encoded length outside the stream lock.
        /// </summary>
        private void _QueueBufferedWriteOperation<TValue, TTarget>(TTarget Target,
            ITaskWaiter Waiter, TValue Value, Action<ISectionMarker<long>> Consumer) where TTarget : Stream
        {
            Waiter.Run(() =>
            {
                var BytesToWrite = Transcoder.EvalBytesToWrite(typeof(TValue), Value);

                long Position = 0L;
                var Int32BytesToWrite = (int)BytesToWrite;

                MicrosoftMemory.RentBuffer(BytesToWrite, Buffer =>
                {
                    Transcoder.Transcode(Value, Buffer);
                    lock (_BufferedWriteLock)
                    {
                        Position = Target.Position;
                        Target.Write(Buffer, 0, Int32BytesToWrite);
                    }
                });
                Consumer(new Int64SectionMarker(Position, Int32BytesToWrite));
            });
        }

        /// <summary>
        /// Used for geometry, whose map entry _InitialiseComponentMap has already created, so only
        /// Update is needed.
        /// </summary>
        private void _QueueBufferedUpdate<TValue, TTarget>(TTarget Target,
            ITaskWaiter Waiter, TValue Value) where TValue : IReadOnlyDocumentElement
            where TTarget : Stream
        {
            _QueueBufferedWriteOperation(Target, Waiter, Value, Marker =>
            {
                lock (_ComponentMapLock) _ComponentMap.Update(Value, Marker);
            });
        }

        private void _QueueBufferedAddOrUpdate<TTarget, TValue>(TTarget Target, ITaskWaiter Waiter, TValue Value)
            where TTarget : Stream where TValue : IReadOnlyDocumentElement
        {
            _QueueBufferedWriteOperation(Target, Waiter, Value, Marker =>
            {
                lock (_ComponentMapLock) _ComponentMap.AddOrUpdate(Value, Marker);
            });
        }

        private void _WriteFileType<TTarget>(TTarget Target) where TTarget : Stream
        {
            Target.Write(RensazaResources._RensazaFileTypeBytes);
            _IncrementProgress(0.01f);
        }

        private void _WriteAssemblyVersion<TTarget>(TTarget Target) where TTarget : Stream
        {
            Target.Write(RensazaResources._RensazaAssemblyVersionBytes);
            _IncrementProgress(0.01f);
        }

        /// <summary>
        /// The start offset is recorded before the placeholder is written, so _Finalise can come
        /// back to it.
        /// </summary>
        private void _InitialiseFileSize<TTarget>(TTarget Target) where TTarget : Stream
        {
            _FileSizePosition = Target.Position;
            Target.Write(RensazaResources._FileSizeBytesPlaceholder);
            _IncrementProgress(0.01f);
        }

        /// <summary>
        /// Runs the header steps in order. Any failure is queued and false is returned, so
        /// _WriteToSeekable stops before the map is written.
        /// </summary>
        private bool _WriteHeader<TTarget>(TTarget Target) where TTarget : Stream
        {
            try
            {
                _WriteFileType(Target);
                _WriteAssemblyVersion(Target);
                _InitialiseFileSize(Target);
                // The document itself is transcoded as a component here, which is the 0.02
                // metadata share.
                _BufferedWrite<IRensazaComponent, TTarget>(Target, _Source);
                _IncrementProgress(0.02f);
                return true;
            }
            catch (Exception x)
            {
                _Exceptions.Enqueue(new IOException(
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                    nameof(_WriteHeader)), x));
            }
            return false;
        }

        /// <summary>
        /// Adds two entries per element, its attribute set and the element itself, each with the
        /// zero marker; _WriteDecoratedElement later replaces both markers through Update.
        /// </summary>
        private void _InitIDecoratedComponentTableEntry<TDecorated>(TDecorated Value) where TDecorated : IDecorated
        {
            _ComponentMap.AddOrUpdate(Value.Attributes, _DefaultSectionMarker);
            _ComponentMap.AddOrUpdate(Value, _DefaultSectionMarker);
        }

        /// <summary>
        /// Items get a third entry, for their geometry, which _WriteContractMarkItem fills in
        /// through _QueueBufferedUpdate.
        /// </summary>
        private void _InitIContractMarkItemComponentTableEntry<TContractMarkItem>(TContractMarkItem Value) where TContractMarkItem : IContractMarkItem
        {
            _InitIDecoratedComponentTableEntry(Value);
            _ComponentMap.AddOrUpdate(Value.Geometry, _DefaultSectionMarker);
        }

        private bool _InitialiseComponentMap<TTarget>(TTarget Target) where TTarget : Stream
        {
            try
            {
                _ComponentMap = new RensazaComponentMap();
                // The position is taken before the map is written, so _Finalise can later
                // overwrite the map in place.
                _ComponentMapPosition = Target.Position;

                // BufferedWrites to stream output bytes written & it is a known or can be accurately 
                // estimated (through memory estimation) constant for smaller components
                _Source.Models.ForEach(_InitIDecoratedComponentTableEntry);
                _Source.ContractMarks.ForEach(_InitIDecoratedComponentTableEntry);
                _Source.ContractMarkItems.ForEach(_InitIContractMarkItemComponentTableEntry);

                _BufferedWrite(Target, _ComponentMap);

                _IncrementProgress(0.05f);
                return true;
            }
            catch (Exception x)
            {
                _Exceptions.Enqueue(new IOException(
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                    nameof(_InitialiseComponentMap)), x));
                return false;
            }
        }

        /// <summary>
        /// The geometry is queued only if both decorated writes were queued. In either case the
        /// item's share is credited, with an IOException attached on failure, so the total progress
        /// still reaches its end.
        /// </summary>
        private void _WriteContractMarkItem<TTarget>(TTarget Target, ITaskWaiter Waiter,
            IContractMarkItem Component, IContractMarkItemComponentKey ComponentKey) where TTarget : Stream
        {
            if (_WriteDecoratedElement(Target, Waiter, Component, ComponentKey))
            {
                try
                {
                    _QueueBufferedUpdate(Target, Waiter, Component.Geometry);
                    _ThreadSafeIncrementProgress(_ContractMarkItemProgressWeight);
                }
                catch (Exception x)
                {
                    var WriteException = new IOException(
                        ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                        $"{nameof(_WriteContractMarkItem)} {{{Component?.ID}}}"), x);
                    _Exceptions.Enqueue(WriteException);
                    _ThreadSafeIncrementProgress(_ContractMarkItemProgressWeight, EventType.Normal, WriteException);
                }
            }
            else
            {
                // _WriteDecoratedElement has queued the failure already.
                _ThreadSafeIncrementProgress(_ContractMarkItemProgressWeight, EventType.Normal, new IOException(
                    ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                    $"{nameof(_WriteContractMarkItem)} {{{Component?.ID}}}")));
            }
        }

        /// <summary>
        /// Queues two writes: the attribute set, mapped under the attribute set, and the component
        /// key, whose bytes stand for the element while its map entry is keyed by the element
        /// itself. Each consumer updates its entry under the map lock and then credits half of
        /// _ComponentProgressWeight. The catch covers only what the queuing calls throw.
        /// </summary>
        private bool _WriteDecoratedElement<TTarget, TComponent, TComponentKey>(TTarget Target,
            ITaskWaiter Waiter, TComponent Component, TComponentKey ComponentKey)
            where TTarget : Stream where TComponent : IRensazaComponent, IDecorated 
            where TComponentKey : IDecoratedComponentKey
        {
            try
            {
                _QueueBufferedWriteOperation<ISet<IAttribute>, TTarget>(Target, Waiter, Component.Attributes,
                    Marker =>
                    {
                        lock (_ComponentMapLock) _ComponentMap.Update(Component.Attributes, Marker);
                        _ThreadSafeIncrementProgress(_ComponentProgressWeight / 2f);
                    });

                _QueueBufferedWriteOperation(Target, Waiter, ComponentKey, Marker =>
                {
                    lock (_ComponentMapLock) _ComponentMap.Update(Component, Marker);
                    _ThreadSafeIncrementProgress(_ComponentProgressWeight / 2f);
                });
                return true;
            }
            catch (Exception x)
            {
                // On failure the whole weight is credited anyway, so the total progress still
                // reaches its end, and the failure is queued.
                var WriteException = new IOException(
                        ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                        $"{nameof(_QueueBufferedWriteOperation)} for Compnent {typeof(TComponent).Name}" +
                        $" {{{Component?.ID}}}"), x);
                _Exceptions.Enqueue(WriteException);
                _ThreadSafeIncrementProgress(_ComponentProgressWeight, EventType.Normal, WriteException);
                return false;
            }
        }

        private void _WriteComponents<TTarget>(TTarget Target, ITaskWaiter Waiter)
            where TTarget : Stream
        {
            // A Count of zero skips all writes and credits both 0.4 shares at once.
            if (_Source.Count > 0)
            {
                _ComponentProgressWeight = 0.4f / _Source.Count;
                // With no items this divides by zero in float arithmetic, which gives infinity
                // rather than throwing; the value is then never read, because no item is written.
                _ContractMarkItemProgressWeight = 0.4f / _Source.ContractMarkItems.Count;

                _Source.Models.ForEach(x => _WriteDecoratedElement(Target, Waiter, x, new ModelComponentKey(x)));
                _Source.ContractMarks.ForEach(x => _WriteDecoratedElement(Target, Waiter, x, new ContractMarkComponentKey(x)));
                _Source.ContractMarkItems.ForEach(x => _WriteContractMarkItem(Target, Waiter, x, new ContractMarkItemComponentKey(x)));
                // Without items, their share is credited here.
                if (_Source.ContractMarkItems.Count == 0) _ThreadSafeIncrementProgress(0.4f);
            }
            // when no components, credit progress so it is accurate
            else _ThreadSafeIncrementProgress(0.8f);
        }

        private void _WriteToSeekable<TTarget>(TTarget Target) where TTarget : Stream
        {
            // The && short-circuits, so a failed header means no map, no component writes and no
            // back-patching; that failure is already queued.
            if (_WriteHeader(Target) && _InitialiseComponentMap(Target))
            {
                using (var Waiter = new TaskWaiter())
                {
                    // write - wait for completion
                    _WriteComponents(Target, Waiter);
                    // All queued writes must finish before finalising, because their markers fill
                    // in the map and they extend the stream; their failures are recorded, not thrown.
                    try
                    {
                        // The wait and the two back-patches each have their own try block, so a
                        // failure in one does not stop the later steps; each failure is queued
                        // instead.
                        Waiter.Wait();
                    }
                    catch (Exception x)
                    {
                        _Exceptions.Enqueue(new IOException(
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                            nameof(_WriteComponents)), x));
                    }
                    _IncrementProgress(0.01f);
                    try
                    {
                        _Finalise(Target, _ComponentMap, _ComponentMapPosition);
                        _IncrementProgress(0.08f);
                    }
                    catch (Exception x)
                    {
                        _Exceptions.Enqueue(new IOException(
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                            "_FinaliseComponentMap"), x));
                    }
                    try
                    {
                        // Target.Length is read after the map has been rewritten and the position
                        // restored to the end, so it counts every byte of the file, header
                        // included.
                        _Finalise(Target, Target.Length, _FileSizePosition);
                        _IncrementProgress(0.01f);
                    }
                    catch (Exception x)
                    {
                        _Exceptions.Enqueue(new IOException(
                            ThrowHelper.GetMessage(ExceptionMessageTemplate.AnExceptionWasThrownFromMethod,
                            "_Finalise Document Byte Length"), x));
                    }
                }
            }
        }
    }
}
