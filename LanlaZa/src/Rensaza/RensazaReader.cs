/*
 * Reads a document from a stream in a fixed order: it checks the file-type bytes, the stored
 * assembly version and the stored file length, then decodes the document's own component header,
 * then the component map, and finally builds models, top-level contract marks and contract mark
 * items through a ComponentProvider over the same stream. Failures in any step are queued in
 * _Exceptions rather than thrown, and later steps check for a null result or a non-empty queue
 * before going on. Progress is shared state across all steps: fixed fractions for the header parts
 * and, for the components, a weighted share of what remains. Read reports either completion or an
 * aborted completion carrying the queued failures, and then resets all per-read state.
 */
using LanlaZa.Rensaza.DataObjects.Interfaces;
using LanlaZa.Rensaza.Enums;
using LanlaZa.Rensaza.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaDocument.Factories;
using RensazaDocument.Interfaces;
using LanlaZa.Factories;
using LanlaZa.IO.Interfaces;
using LanlaZa.Rensaza.DataObjects;
using LanlaZa.Transcoders.Interfaces;
using LanlaZa.Transcoders.Rensaza;
using LanlaZa.Transcoders.RensazaDocument;
using LanlaZa.Transcoders.RensazaDocument.Enums;
using LanlaZa.Transcoders.System;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RensazaCommon.Events.Abstracts;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaCommon.Events.Enums;

namespace LanlaZa.Rensaza
{
    /// <summary>
    /// The instance fields below hold the state of the Read in progress and are reset when it ends;
    /// only Read takes TStream, the inner steps accept any Stream.
    /// </summary>
    internal sealed class RensazaReader<TStream> : AProgressEmitter<IDocument, IOException>, IStreamReader<TStream, IDocument>
        where TStream : Stream
    {
        /// <summary>
        /// Decodes the nullable-properties flags from the start of a component header;
        /// _InitialiseDocument uses the Name flag to tell whether more header bytes follow.
        /// </summary>
        private static readonly IByteTranscoder<ComponentNullableProperties> _ComponentNullablesFlagTranscoder = new EnumTranscoder<ComponentNullableProperties>();
        /// <summary>
        /// Key of the attribute-set entries in the component map; their count, less _Processed, is
        /// the denominator of every per-type progress share.
        /// </summary>
        private static readonly RensazaComponentKey _DecoratedComponentLegend = RensazaResources._ComponentKeyMap[typeof(IAttributeSet)];
        /// <summary>
        /// Map keys of the three component types that _Read builds, in the order it builds them:
        /// models, contract marks, contract mark items.
        /// </summary>
        private static readonly RensazaComponentKey _ContractMarkLegend = RensazaResources._ComponentKeyMap[typeof(IContractMark)];
        private static readonly RensazaComponentKey _ContractMarkItemLegend = RensazaResources._ComponentKeyMap[typeof(IContractMarkItem)];
        private static readonly RensazaComponentKey _ModelLegend = RensazaResources._ComponentKeyMap[typeof(IModel)];
        /// <summary>
        /// Cached lengths of the expected header fields; _SourceIsValid sizes its one shared buffer
        /// by the larger of the two.
        /// </summary>
        private static readonly byte _AssemblyVersionByteLength = (byte)RensazaResources._RensazaAssemblyVersionBytes.Length;
        private static readonly byte _FileTypeByteLength = (byte)RensazaResources._RensazaFileTypeBytes.Length;
        /// <summary>
        /// Concurrent because _ProcessKeys enqueues from Parallel.ForEach bodies; any entry left
        /// here makes Read report an aborted completion.
        /// </summary>
        private readonly ConcurrentQueue<Exception> _Exceptions = new ConcurrentQueue<Exception>();
        /// <summary>
        /// Guards _ProgressTotal only during the parallel item loops; every other update comes from
        /// the calling thread.
        /// </summary>
        private readonly object _ProgressLock = new object();
        /// <summary>
        /// Running progress in the 0 to 1 range. It only changes while OnProgressUpdated has a
        /// subscriber, so without one it stays 0 and each type's share is worked out against the
        /// whole range.
        /// </summary>
        private float _ProgressTotal;
        /// <summary>
        /// Count of component entries whose progress share has already been assigned; subtracted
        /// from the attribute-set count to give the entries still to come.
        /// </summary>
        private long _Processed;
        /// <summary>
        /// A readable stream gets a 0 progress update and then the header checks; decoding runs
        /// only if they pass, but completion is reported either way, with a null document when
        /// validation failed.
        /// </summary>
        public void Read([NotNull] TStream Source)
        {
            ThrowHelper.AssertArgumentNotNull(Source, ThrowHelper.GetParameters(ExceptionMessageTemplate.NShortParameterNotNull, "Source"));
            try
            {
                if (Source.CanRead)
                {
                    InvokeOnProgressUpdated(0f);

                    IDocument Destination = null;

                    if (_SourceIsValid(Source))
                    {
                        Destination = _Read(Source);
                    }

                    // Any queued failure, even a per-item one that still left a usable document,
                    // turns the result into an aborted completion carrying that document and all
                    // failures in one AggregateException.
                    if (_Exceptions.IsEmpty)
                    {
                        InvokeOnProgressComplete(Destination);
                    }
                    else
                    {
                        _CompleteOnException(Destination, new AggregateException(_Exceptions));
                    }
                }
                else
                {
                    // A non-readable stream aborts at once with a null document and nothing is
                    // read.
                    _CompleteOnException(null, new InvalidOperationException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Read Acess Denied")));
                }
            }
            finally
            {
                // Runs in finally so the next Read on this instance starts from zero progress and
                // an empty queue, even after a throw.
                _Cleanup();
            }
        }
        private void _Cleanup()
        {
            _Processed = 0L;
            _ProgressTotal = 0f;
            _Exceptions.Clear();
        }
        /// <summary>
        /// Adds to the running total and publishes it; the callers decide whether anyone listens
        /// and whether to lock.
        /// </summary>
        private void _IncrementLogProgress(float Progress, EventType Type = EventType.None, IOException Exception = null)
        {
            _ProgressTotal += Progress;
            InvokeOnProgressUpdated(_ProgressTotal, Type, Exception);
        }
        /// <summary>
        /// Skips both the addition and the event when nobody listens, which is why _ProgressTotal
        /// stays 0 in that case.
        /// </summary>
        private void _IncrementProgress(float Progress, EventType Type = EventType.None, IOException Exception = null)
        {
            if (IsOnProgressUpdatedSubscribedTo())
            {
                _IncrementLogProgress(Progress, Type, Exception);
            }
        }
        /// <summary>
        /// Same subscriber check, but the addition runs under _ProgressLock because += on a float
        /// is not atomic and the parallel loops call this concurrently.
        /// </summary>
        private void _ThreadSafeIncrementProgress(float Progress, EventType Type = EventType.None, IOException Exception = null)
        {
            if (IsOnProgressUpdatedSubscribedTo())
            {
                lock (_ProgressLock)
                {
                    _IncrementLogProgress(Progress, Type, Exception);
                }
            }
        }
        /// <summary>
        /// Wraps the cause in an IOException and emits completion with EventType.Aborted; the
        /// document passed along may be null or partly built.
        /// </summary>
        private void _CompleteOnException<TException>(IDocument Destination, TException Exception)
            where TException : Exception
        {
            InvokeOnProgressComplete(Destination, EventType.Aborted, new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "Read"), Exception));
        }
        /// <summary>
        /// Reads the document's own component header in up to three reads: the minimum header,
        /// eight more bytes if the Name flag is set, then the rest up to the length the header
        /// states. Returns a new document holding an IDocument with that component's name and ID,
        /// or null after queuing the failure.
        /// </summary>
        private IDataDocument<ComponentProvider> _InitialiseDocument<TSource>(TSource Source)
            where TSource : Stream
        {
            byte BytesToRead = IRensazaComponentTranscoder._MinByteLength;
            byte BytesRead = BytesToRead;

            byte[] HeaderBuffer = null;
            try
            {
                // Grows the rental by copying all old bytes into a larger one, returning the old
                // one and repointing HeaderBuffer, so the finally block returns whichever buffer
                // is current.
                void ReRent(byte[] OldBuffer, ulong NewBufferSize)
                {
                    byte[] NewBuffer = MicrosoftMemory.RentBuffer<byte>(NewBufferSize);
                    Buffer.BlockCopy(OldBuffer, 0, NewBuffer, 0, OldBuffer.Length);
                    MicrosoftMemory.ReturnBuffer<byte>(OldBuffer, false);
                    HeaderBuffer = NewBuffer;
                }
                HeaderBuffer = MicrosoftMemory.RentBuffer<byte>((int)BytesToRead);
                // A rented buffer can be longer than asked for, so offsets and counts come from
                // BytesToRead and BytesRead, never from HeaderBuffer.Length.
                Source.ReadExactly(HeaderBuffer, 0, BytesToRead);
                ComponentNullableProperties NullablePropertiesFlag = _ComponentNullablesFlagTranscoder.Transcode(HeaderBuffer).Item1;

                if (NullablePropertiesFlag.HasFlag(ComponentNullableProperties.Name))
                {
                    // With a name present, an extra eight-byte field must be in the buffer before
                    // _EvalBytesToRead can work out the full length; if the minimum were 20 bytes,
                    // BytesToRead becomes 28 and the next read fetches bytes 20 to 27.
                    BytesToRead += sizeof(ulong);
                }

                if (BytesToRead != BytesRead)
                {
                    // A rental already long enough is reused as is; only a short one is grown.
                    if (BytesToRead > HeaderBuffer.Length)
                    {
                        ReRent(HeaderBuffer, BytesToRead);
                    }

                    Source.ReadExactly(HeaderBuffer, BytesRead, BytesToRead - BytesRead);
                }

                // Length of the whole document component, counting the bytes already in the
                // buffer; it is checked before it sizes a buffer or a read.
                ulong DocumentComponentByteLength = IRensazaComponentTranscoder._EvalBytesToRead(HeaderBuffer);
                _AssertReadableByteLength(Source, DocumentComponentByteLength, BytesToRead);

                if (DocumentComponentByteLength != BytesToRead)
                {
                    if (DocumentComponentByteLength > (ulong)HeaderBuffer.Length)
                    {
                        ReRent(HeaderBuffer, DocumentComponentByteLength);
                    }

                    // Reads only what follows the BytesToRead bytes already held; the int cast is
                    // covered by the int.MaxValue check above.
                    Source.ReadExactly(HeaderBuffer, BytesToRead, (int)(DocumentComponentByteLength - BytesToRead));
                }

                // Decodes the complete component from the gathered bytes; only its Name and ID are
                // used to create the document.
                IRensazaComponent DocumentComponent = Transcoder.Transcode<IRensazaComponent>(HeaderBuffer).Item1;

                // Adds to the fixed header share: 0.05 from _SourceIsValid, this 0.01, and 0.02
                // from _ReadComponentMap, 0.08 in all when every step passes.
                _IncrementProgress(0.01f);

                return new DataDocument<ComponentProvider>(global::RensazaDocument.Factories.RensazaComponent.Get<IDocument>(DocumentComponent.Name, DocumentComponent.ID));
            }
            catch (IndexOutOfRangeException ex)
            {
                // An index past the buffer means the header's bytes did not match its stated
                // lengths; other errors, such as the InvalidDataException from
                // _AssertReadableByteLength or the EndOfStreamException from ReadExactly, fall to
                // the generic catch.
                _Exceptions.Enqueue(new InvalidOperationException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Unable to Read Document Header"), ex));
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "_InitialiseDocument"), ex));
            }
            finally
            {
                // Returns whichever buffer is current on every path, including after a ReRent.
                MicrosoftMemory.ReturnBuffer<byte>(HeaderBuffer, false);
            }

            // Reached only after a failure was queued; _Read takes null as the signal to stop.
            return null;
        }
        /// <summary>
        /// Reads the component map in two steps: an eight-byte prefix from which the map transcoder
        /// works out the map's total length, then the rest into a second rental that already holds
        /// the prefix, so the transcoder sees the map bytes in their stored order. Returns null
        /// after queuing a failure.
        /// </summary>
        private IRensazaComponentMap _ReadComponentMap<TSource>(TSource Source)
            where TSource : Stream
        {
            byte ByteLengthBufferSize = sizeof(ulong);
            IRensazaComponentMap ComponentMap = null;
            try
            {
                MicrosoftMemory.RentBuffer<byte>((int)ByteLengthBufferSize, (byte[] ByteLengthBuffer) =>
                {
                    Span<byte> ByteLengthBufferSlice = new Span<byte>(ByteLengthBuffer, 0, ByteLengthBufferSize);

                    IByteTranscoder<IRensazaComponentMap> ComponentMapTranscoder = Transcoder.Get<IRensazaComponentMap>();

                    Source.ReadExactly(ByteLengthBufferSlice);
                    // The stated length includes the eight prefix bytes, hence the check against
                    // ByteLengthBufferSize and the read starting at that offset: a stated 200
                    // means 192 more bytes are read.
                    ulong ComponentMapByteLength = ComponentMapTranscoder.EvalBytesToRead(ByteLengthBufferSlice);
                    _AssertReadableByteLength(Source, ComponentMapByteLength, ByteLengthBufferSize);

                    MicrosoftMemory.RentBuffer<byte>(ComponentMapByteLength, (byte[] ComponentMapBuffer) =>
                    {
                        Buffer.BlockCopy(ByteLengthBuffer, 0, ComponentMapBuffer, 0, ByteLengthBufferSize);

                        Span<byte> ComponentMapBufferSlice = new Span<byte>(ComponentMapBuffer, 0, (int)ComponentMapByteLength);

                        Source.ReadExactly(ComponentMapBufferSlice.Slice(ByteLengthBufferSize));

                        (ComponentMap, _) = ComponentMapTranscoder.Transcode(ComponentMapBufferSlice);
                    });
                });

                // Credited only when the map decoded without a throw.
                _IncrementProgress(0.02f);
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "_ReadComponentMap"), ex));
            }

            return ComponentMap;
        }
        /// <summary>
        /// Throws InvalidDataException when a stated length cannot be read: smaller than what is
        /// already held, above int.MaxValue since buffers are rented and sliced with int sizes, or,
        /// on a seekable stream, longer than the bytes left. Example: length 40 with 28 held at
        /// position 90 of 100 needs 12 but has 10, so it throws. Non-seekable streams get only the
        /// first two checks.
        /// </summary>
        private static void _AssertReadableByteLength(Stream Source, ulong ByteLength, ulong BytesAlreadyRead)
        {
            if (ByteLength < BytesAlreadyRead
                || ByteLength > int.MaxValue
                || (Source.CanSeek && ByteLength - BytesAlreadyRead > (ulong)Math.Max(0L, Source.Length - Source.Position)))
            {
                throw new InvalidDataException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Component Byte Length"));
            }
        }
        /// <summary>
        /// Reads the file-type field into the slice and compares it byte by byte with the expected
        /// tag; a mismatch queues a non-RENSAZA error and returns false.
        /// </summary>
        private bool _IsValidFileType(Span<byte> FileTypeSlice, TStream Source)
        {
            try
            {
                // End of stream does not throw here because throwOnEndOfStream is false.
                Source.ReadAtLeast(FileTypeSlice, FileTypeSlice.Length, false);

                if (FileTypeSlice.SequenceEqual(RensazaResources._RensazaFileTypeBytes))
                {
                    _IncrementProgress(0.01f);
                    return true;
                }

                _Exceptions.Enqueue(new InvalidOperationException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NIOInvalid, "Non-RENSAZA File")));
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "_IsValidFileType"), ex));
            }

            return false;
        }
        /// <summary>
        /// Accepts files whose stored version is at least _LowestValidAssemblyVersion. A stream
        /// that ends within the field is reported as an incomplete stream rather than decoded.
        /// </summary>
        private bool _ValidateSourceAssemblyVersion(Span<byte> AssemblyVersionSlice, TStream Source)
        {
            try
            {
                // The slice reuses the buffer the file type was just read into, so this read
                // overwrites those bytes.
                int bytesRead = Source.ReadAtLeast(AssemblyVersionSlice, AssemblyVersionSlice.Length, false);
                if (bytesRead == AssemblyVersionSlice.Length)
                {
                    Version SourceAssemblyVersion = VersionTranscoder._Transcode(AssemblyVersionSlice).Item1;
                    if (SourceAssemblyVersion >= RensazaResources._LowestValidAssemblyVersion)
                    {
                        _IncrementProgress(0.01f);
                        return true;
                    }
                    else
                    {
                        _Exceptions.Enqueue(ThrowHelper.GetException(ExceptionTypeTarget.InvalidOperation, ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperationDenialFor, $"File Version {SourceAssemblyVersion}"), nameof(_ValidateSourceAssemblyVersion)));
                    }
                }
                else
                {
                    _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, ": Validate File Version"), ThrowHelper.GetException(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Incomplete Stream"), nameof(_ValidateSourceAssemblyVersion))));
                }
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, nameof(_ValidateSourceAssemblyVersion)), ex));
            }

            return false;
        }
        /// <summary>
        /// Null means _ReadFileByteLength already queued its failure, so nothing more is queued; a
        /// length below _MinimumFileLength is queued as out of range.
        /// </summary>
        private bool _IsValidFileByteLength(long? FileByteLength)
        {
            if (FileByteLength == null)
            {
                return false;
            }

            if (FileByteLength < RensazaResources._MinimumFileLength)
            {
                _Exceptions.Enqueue(ThrowHelper.GetException(ExceptionTypeTarget.Out, ThrowHelper.GetMessage(ExceptionMessageTemplate.NLongParameterOutOfRange, typeof(TStream).Name), nameof(_IsValidFileByteLength)));
                return false;
            }

            _IncrementProgress(0.005f);

            return true;
        }
        /// <summary>
        /// Reads the eight-byte length stored after the version and decodes it as a signed 64-bit
        /// value; returns null after queuing on a short read or a throw.
        /// </summary>
        private long? _ReadFileByteLength(Span<byte> FileByteLengthSlice, TStream Source)
        {
            try
            {
                int bytesRead = Source.ReadAtLeast(FileByteLengthSlice, FileByteLengthSlice.Length, false);
                if (bytesRead == FileByteLengthSlice.Length)
                {
                    long ReadFileByteLength = Int64Transcoder._Transcode(FileByteLengthSlice).Item1;
                    _IncrementProgress(0.005f);
                    return ReadFileByteLength;
                }
                else
                {
                    _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, ": Read File Length"), ThrowHelper.GetException(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Incomplete Stream"), nameof(_ReadFileByteLength))));
                }
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, nameof(_ReadFileByteLength)), ex));
            }

            return null;
        }
        /// <summary>
        /// Checks the three leading fields in stream order over one rented buffer; each check runs
        /// only if the one before passed, since they read consecutive bytes and a failed check
        /// leaves the stream at an unexpected position.
        /// </summary>
        private bool _SourceIsValid(TStream Source)
        {
            long? FileByteLength;
            bool IsValid = false;
            FileByteLength = null;

            // The version field is 16 bytes, so the buffer also covers the eight-byte length
            // slice.
            byte BufferLength = _AssemblyVersionByteLength > _FileTypeByteLength ? _AssemblyVersionByteLength : _FileTypeByteLength;
            try
            {
                MicrosoftMemory.RentBuffer<byte>((int)BufferLength, (byte[] Buffer) =>
                {
                    Span<byte> Slice = new Span<byte>(Buffer, 0, BufferLength);

                    if (_IsValidFileType(Slice.Slice(0, _FileTypeByteLength), Source) && _ValidateSourceAssemblyVersion(Slice.Slice(0, _AssemblyVersionByteLength), Source))
                    {
                        // A null FileByteLength makes the lifted > comparison below false, so it
                        // reaches _IsValidFileByteLength, which returns false.
                        FileByteLength = _ReadFileByteLength(Slice.Slice(0, RensazaResources._FileSizeBytesPlaceholder.Length), Source);

                        // A seekable stream shorter than the length in its header holds a
                        // truncated file.
                        if (Source.CanSeek && FileByteLength > Source.Length)
                            _Exceptions.Enqueue(new InvalidDataException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "Incomplete Stream")));
                        else
                            IsValid = _IsValidFileByteLength(FileByteLength);
                    }
                });
                // Credited whenever nothing threw, even when a field check failed.
                _IncrementProgress(0.02f);
            }
            catch (Exception ex)
            {
                _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, nameof(_SourceIsValid)), ex));
            }

            return IsValid;
        }
        /// <summary>
        /// Builds every element of one component type in parallel and adds it to the document. Its
        /// progress share is this type's entry count over the attribute-set entries not yet
        /// processed, times the progress still remaining. Example: at 0.08 with 100 attribute-set
        /// entries, none processed, and 20 of this type, the share is 20/100 × 0.92 = 0.184, or
        /// 0.0092 per item. With IDs, only keys for those IDs are taken, but the share still counts
        /// every entry of the type.
        /// </summary>
        private void _ProcessKeys<TElementKey, TElement>(IDataDocument<ComponentProvider> Document, RensazaComponentKey Legend, Func<(Guid ID, TElementKey ComponentKey), IComponentProvider, TElement> Factory, IEnumerable<Guid> IDs = null)
            where TElementKey : IComponentKey, IDecoratedComponentKey
            where TElement : IDocumentElement
        {
            float PreviousComponentTypeWeight = _ProgressTotal;
            int ComponentTypeCount = 0;
            float ComponentTypeWeight = 0f;
            float ComponentProgressWeight = 0f;

            try
            {
                // A type absent from the map throws KeyNotFoundException, leaving the share at 0
                // and _Processed unchanged; its keys are still requested below.
                ComponentTypeCount = Document.ComponentMap[Legend].Count;
                ComponentTypeWeight = (ComponentTypeCount / (float)(Document.ComponentMap[_DecoratedComponentLegend].Count - _Processed)) * (1f - _ProgressTotal);

                if (ComponentTypeCount > 0)
                {
                    ComponentProgressWeight = ComponentTypeWeight / ComponentTypeCount;
                }

                // Advanced by the full count so later types divide the remaining progress among
                // fewer entries.
                _Processed += ComponentTypeCount;
            }
            catch (KeyNotFoundException){ }

            try
            {
                Parallel.ForEach(IDs is null ? Document.ComponentProvider.PopComponentKeys<TElementKey>() : Document.ComponentProvider.PopComponentKeysFor<TElementKey>(IDs), Info =>
                {
                    IOException KeyException = null;

                    try
                    {
                        Document.Add(Factory(Info, Document.ComponentProvider), true);
                    }
                    catch (Exception ex)
                    {
                        // A per-item failure is queued and reported through the progress event,
                        // and does not stop the other items.
                        KeyException = new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, $"Load {typeof(TElement).Name} : {{{Info.ID}}}"), ex);
                        _Exceptions.Enqueue(KeyException);
                    }

                    _ThreadSafeIncrementProgress(ComponentProgressWeight, Exception: KeyException);
                });

                // Tops progress up to the previous total plus this type's share when fewer items
                // ran than were counted or the float sums fell short; an overshoot is not taken
                // back.
                float ExpectedProgressTotal = ComponentTypeWeight + PreviousComponentTypeWeight;

                if (_ProgressTotal < ExpectedProgressTotal)
                {
                    _IncrementProgress(ExpectedProgressTotal - _ProgressTotal);
                }
            }
            catch (Exception OuterException)
            {
                // If the keys cannot be popped at all, the failure is queued and the type's whole
                // share is still credited so that progress keeps moving.
                var KeysException = new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "PopComponentKeys for " + typeof(TElementKey).Name), OuterException);
                _Exceptions.Enqueue(KeysException);
                _IncrementProgress(ComponentTypeWeight, Exception: KeysException);
            }
        }
        /// <summary>
        /// Builds the document in dependency order: header, component map, a provider over the map
        /// and the stream, then models, top-level contract marks and contract mark items. Returns
        /// null only when the header failed; otherwise it returns the document, which may lack a
        /// map or may have been disposed, and the queue tells Read whether the read succeeded.
        /// </summary>
        private IDocument _Read<TSource>(TSource Source)
            where TSource : Stream
        {
            IDataDocument<ComponentProvider> InitialisedDocument = _InitialiseDocument(Source);

            if (InitialisedDocument != null)
            {
                InitialisedDocument.ComponentMap = _ReadComponentMap(Source);

                try
                {
                    if (InitialisedDocument.ComponentMap != null)
                    {
                        try
                        {
                            InitialisedDocument.ComponentProvider = new ComponentProvider(InitialisedDocument.ComponentMap, Source);
                        }
                        catch (Exception ex)
                        {
                            _Exceptions.Enqueue(new InvalidOperationException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NInvalidOperation, "of ComponentMap"), ex));
                        }

                        // A provider failure, or any earlier queued one, means no elements are
                        // built; the document is disposed but still returned, and Read passes it
                        // to the aborted completion.
                        if (_Exceptions.IsEmpty)
                        {
                            ConcurrentBag<Guid> DocumentTLCMIDs = new ConcurrentBag<Guid>();
                            // Offset of the top-level flag in a contract mark's raw data: one bool
                            // at the end of the key's minimum length.
                            int DocumentTLCMByteOffset = ContractMarkComponentKeyTranscoder._MinByteLength - sizeof(bool);

                            _ProcessKeys<ModelComponentKey, DataModel>(InitialisedDocument, _ModelLegend, _ModelFactory);

                            try
                            {
                                // Scans the raw data of every contract mark and collects the IDs
                                // whose flag byte decodes to true; only those are passed to
                                // _ProcessKeys here.
                                Parallel.ForEach(InitialisedDocument.ComponentProvider.PeakComponentsData<IContractMark>(), x =>
                                {
                                    if (BooleanTranscoder._Transcode(new Span<byte>(x.ComponentData, DocumentTLCMByteOffset, 1)).Item1)
                                    {
                                        DocumentTLCMIDs.Add(x.ID);
                                    }
                                });

                                _ProcessKeys<ContractMarkComponentKey, DataContractMark>(InitialisedDocument, _ContractMarkLegend, _ContractMarkFactory, DocumentTLCMIDs);
                            }
                            catch (Exception ex)
                            {
                                // Queues the failure and credits the share the top-level marks
                                // would have had, so progress stays consistent after a failure.
                                float ProgressTotalWeight = InitialisedDocument.ComponentMap.TryGetSectionMarkers<IContractMark>(out IReadOnlyDictionary<Guid, ISectionMarker<long>> DocumentTLCMSectionMarkers) ? DocumentTLCMSectionMarkers.Count : 0;
                                var MarksException = new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, "PopComponentKeys for ContractMarkComponentKey"), ex);
                                _Exceptions.Enqueue(MarksException);

                                // Same share formula as _ProcessKeys, with the count of contract
                                // mark section markers in place of the type count.
                                _IncrementProgress(
                                    (ProgressTotalWeight / (float)(InitialisedDocument.ComponentMap[_DecoratedComponentLegend].Count - _Processed))
                                    * (1f - _ProgressTotal),
                                    Exception: MarksException
                                );
                            }

                            // Items come last, so their share divides whatever remains after
                            // models and marks.
                            _ProcessKeys<ContractMarkItemComponentKey, DataContractMarkItem>(InitialisedDocument, _ContractMarkItemLegend, _ContractMarkItemFactory);

                            // Closes any gap left by types missing from the map or by rounding, so
                            // a subscriber sees 1 before completion.
                            if (_ProgressTotal < 1f)
                            {
                                _IncrementProgress(1f - _ProgressTotal);
                            }
                        }
                        else
                        {
                            InitialisedDocument.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the element steps land here; the partly built document is still
                    // returned.
                    _Exceptions.Enqueue(new IOException(ThrowHelper.GetMessage(ExceptionMessageTemplate.NReader, nameof(_Read)), ex));
                }
            }

            return InitialisedDocument;
        }
        /// <summary>
        /// Factories handed to _ProcessKeys; each builds an element from the taken ID and key and
        /// gives it the shared provider to read its data from.
        /// </summary>
        private DataContractMarkItem _ContractMarkItemFactory((Guid ID, ContractMarkItemComponentKey ComponentKey) Info, IComponentProvider ComponentProvider) => new DataContractMarkItem(Info.ID, Info.ComponentKey, ComponentProvider);
        private DataContractMark _ContractMarkFactory((Guid ID, ContractMarkComponentKey ComponentKey) Info, IComponentProvider ComponentProvider) => new DataContractMark(Info.ID, Info.ComponentKey, ComponentProvider);
        private static DataModel _ModelFactory((Guid ID, ModelComponentKey ComponentKey) Info, IComponentProvider ComponentProvider) => new DataModel(Info.ID, Info.ComponentKey, ComponentProvider);
    }
}
