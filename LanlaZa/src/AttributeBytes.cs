/*
 * Measures how many bytes an attribute takes when written, and serves document components from a
 * source stream using the section markers (position and length) that a component map holds for
 * each ID. Each section is read once into a rented buffer and cached by its stream position in a
 * concurrent dictionary. One lock serializes stream access, because each read is a seek followed
 * by a fill. The Pop methods transcode or hand out a section and then release it, returning the
 * buffer and removing the ID from the map, while the Peak method leaves sections cached. Dispose
 * returns every cached buffer and disposes the stream, which the provider owns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

using LanlaZa.Rensaza.Interfaces;
using LanlaZa.Transcoders.RensazaCommon.BclTypes;
using LanlaZa.Transcoders.RensazaDocument;

using RensazaDocument.Interfaces;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

namespace LanlaZa
{
    namespace Rensaza
    {
        /// <summary>
        /// The header is a 16-byte Guid followed by an 8-byte total length, 24 bytes in all; the
        /// body is name, value type name and value. Example: a name of 10 bytes, a type name of 60
        /// and a value of 8 give a total of 24 + 10 + 60 + 8 = 102.
        /// </summary>
        internal readonly struct AttributeByteLengths
        {
            private const byte _TotalLengthByteLength = 8;
            private const byte _HeaderByteLength = 24;


            public AttributeByteLengths(
                Guid ID,
                ulong TotalByteLength,
                ulong NameByteLength,
                ulong ValueAssemblyQualifiedNameByteLength)
            {
                Header = (ID, TotalByteLength);

                this.NameByteLength = NameByteLength;
                this.ValueAssemblyQualifiedNameByteLength = ValueAssemblyQualifiedNameByteLength;
            }

            /// <summary>
            /// Takes the header in the tuple shape that Deconstruct yields and forwards to the
            /// field-wise constructor.
            /// </summary>
            public AttributeByteLengths(
                (Guid ID, ulong TotalByteLength) Header,
                ulong NameByteLength,
                ulong ValueAssemblyQualifiedNameByteLength) : 
                this(
                    Header.ID,
                    Header.TotalByteLength,
                    NameByteLength,
                    ValueAssemblyQualifiedNameByteLength)
            { }

            /// <summary>
            /// Measures <paramref name="Value"/>: its ID and total length, and the byte lengths of
            /// its name and its value type name.
            /// </summary>
            public AttributeByteLengths(
                [NotNull] IAttribute Value) :
                this(
                    Value.ID,
                    GetTotalByteLength(Value),
                    Value.Name == null ? 0 : Transcoders.System.StringTranscoder._EvalBytesToWrite(Value.Name),
                    Value.ValueType == null ? 0 : Transcoders.System.StringTranscoder._EvalBytesToWrite(Value.ValueType.AssemblyQualifiedName))
            { }


            public (Guid ID, ulong TotalByteLength) Header { get; }
            public ulong NameByteLength { get; }
            public ulong ValueAssemblyQualifiedNameByteLength { get; }


            /// <summary>
            /// This total includes the 24 header bytes themselves, not just the body.
            /// </summary>
            public ulong TotalByteLength =>
                Header.TotalByteLength;


            public void Deconstruct(
                out (Guid ID, ulong TotalByteLength) Header,
                out ulong NameByteLength,
                out ulong ValueAssemblyQualifiedNameByteLength)
            {
                (Header, NameByteLength, ValueAssemblyQualifiedNameByteLength) =
                    (this.Header, this.NameByteLength, this.ValueAssemblyQualifiedNameByteLength);
            }


            /// <summary>
            /// A Guid always takes 16 bytes.
            /// </summary>
            public static byte IDByteLength => 16;
            public static byte TotalLengthByteLength => _TotalLengthByteLength;
            public static byte HeaderByteLength => _HeaderByteLength; //16 + 8


            /// <summary>
            /// Header plus body; the body is measured by GetBodyByteLength, so a null attribute
            /// fails there.
            /// </summary>
            public static ulong GetTotalByteLength(
                [NotNull] IAttribute Value) =>

                HeaderByteLength + GetBodyByteLength(Value);


            /// <summary>
            /// Each part counts as zero when absent, so a null name, null value type or null value
            /// adds nothing. The two strings are measured by the string transcoder and the value by
            /// the general transcoder factory's EvalBytesToWrite.
            /// </summary>
            public static ulong GetBodyByteLength(
                [NotNull] IAttribute Value)
            {
                // CallerMemberName makes the assert report GetBodyByteLength rather than this
                // helper.
                _ExecNotNullAsserts(Value);

                return 
                    (Value.Name == null ? 0 : Transcoders.System.StringTranscoder._EvalBytesToWrite(Value.Name)) +
                    (Value.ValueType == null ? 0 : Transcoders.System.StringTranscoder._EvalBytesToWrite(Value.ValueType.AssemblyQualifiedName)) +
                    (Value.Value == null ? 
                        0ul :
                        Factories.Transcoder
                            .EvalBytesToWrite(Value.Value));
            }


            /// <summary>
            /// Sums lengths already measured, e.g. name 10, type name 60 and value 8 give 24 + 10 +
            /// 60 + 8 = 102.
            /// </summary>
            public static ulong GetTotalByteLength(
                [NotNull] ulong NameByteLength,
                [NotNull] ulong ValueAssemblyQualifiedNameByteLength,
                [NotNull] ulong ValueByteLength) =>

                HeaderByteLength + NameByteLength + ValueAssemblyQualifiedNameByteLength + ValueByteLength;


            static private void _ExecNotNullAsserts(
                IAttribute Value,
                [CallerMemberName] string CallerMemberName = null) =>

                ThrowHelper.AssertArgumentNotNull(
                    Value,
                    null,
                    CallerMemberName);
        }


        /// <summary>
        /// Cache keys are stream positions, while the component map is keyed by ID for each
        /// component type, so releasing an entry needs both.
        /// </summary>
        internal sealed class ComponentProvider : IComponentProvider, IDisposable
        {
            /// <summary>
            /// Holds the section marker for each component ID per component type; entries are
            /// removed as components are popped.
            /// </summary>
            internal IRensazaComponentMap _ComponentMap;
            /// <summary>
            /// Rented buffers keyed by section position; each one is returned to the pool on pop or
            /// on Dispose.
            /// </summary>
            private ConcurrentDictionary<long, byte[]> _ComponentsData;
            private Stream _Source;
            /// <summary>
            /// Guards every seek-and-read and every length check, since the stream position is
            /// shared by all threads.
            /// </summary>
            private object _SourceLock;
            private bool _IsDisposed;


            /// <summary>
            /// Acts only when the cache held the position, so a second call for the same entry does
            /// nothing and cannot return a buffer twice; an ID whose data was never cached stays in
            /// the map.
            /// </summary>
            private void _DisposeEntry<TComponent>(
                long Key,
                Guid ID)
                where TComponent : IReadOnlyDocumentElement
            {
                if (_ComponentsData.TryRemove(Key, out var data))
                {
                    MicrosoftMemory.ReturnBuffer(data);
                    _ComponentMap.Remove<TComponent>(ID);
                }
            }


            /// <summary>
            /// Handed to callbacks when no section can be read, so a callback never receives null.
            /// </summary>
            private static readonly byte[] _EmptyComponentData = Array.Empty<byte>();


            /// <summary>
            /// The provider takes ownership of Source and disposes it along with itself.
            /// </summary>
            public ComponentProvider(
                in IRensazaComponentMap ComponentMap,
                Stream Source)
            {
                _IsDisposed = false;
                _ComponentMap = ComponentMap;
                _ComponentsData = new ConcurrentDictionary<long, byte[]>();
                _Source = Source;
                _SourceLock = new object();
            }

            /// <summary>
            /// Releases pooled buffers and the stream if Dispose was never called.
            /// </summary>
            ~ComponentProvider()
            {
                if (!_IsDisposed)
                {
                    Dispose();
                }
            }


            /// <summary>
            /// A cached buffer is reused without another read; otherwise a rented buffer is filled
            /// from the stream and then cached.
            /// </summary>
            private bool _TryGetComponentData(
                ISectionMarker<long> SectionMarker,
                out byte[] ComponentData)
            {
                // On a cache hit, every caller gets the same buffer instance until the entry is
                // released.
                if (!_ComponentsData.TryGetValue(SectionMarker.Position, out ComponentData))
                {
                    // Checked before renting, so a bad marker never takes a buffer from the pool.
                    if (!_IsWithinSource(SectionMarker))
                    {
                        ThrowHelper.Throw(
                            ExceptionTypeTarget.Data,
                            "Section marker lies outside the source stream.");

                        ComponentData = null;
                        return false;
                    }

                    // Length is at most Int32.MaxValue here, so the Int32 cast in the read cannot
                    // overflow.
                    ComponentData = MicrosoftMemory.RentBuffer<byte>(
                        (ulong)SectionMarker.Length);

                    try
                    {
                        // Seek and read must run as one step; another thread seeking in between
                        // would make this read land in the wrong section.
                        lock (_SourceLock)
                        {
                            _Source.Seek(SectionMarker.Position, SeekOrigin.Begin);
                            _Source.ReadExactly(ComponentData, 0, (Int32)SectionMarker.Length);
                        }

                        // Only a filled buffer is cached. When another thread cached this position
                        // first, its buffer is used and the freshly rented one is returned.
                        var cachedData = _ComponentsData.GetOrAdd(
                        SectionMarker.Position,
                        ComponentData);
                        if (cachedData != ComponentData)
                        {
                            MicrosoftMemory.ReturnBuffer(ComponentData);
                            ComponentData = cachedData;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The buffer never reached the cache, so it goes back to the pool before
                        // the failure is reported as a data error with the original message.
                        MicrosoftMemory.ReturnBuffer(ComponentData);

                        ThrowHelper.Throw(
                            ExceptionTypeTarget.Data,
                            ex.Message);
                    }
                }

                return true;
            }


            /// <summary>
            /// Rejects negative values and lengths above Int32.MaxValue, which the read cannot take
            /// as a count. The end is tested as Length &lt;= source length - Position so that
            /// Position + Length cannot overflow. For example, Position 100 and Length 50 in a
            /// 120-byte stream give 50 &lt;= 20, which is false. A stream that cannot seek has no
            /// Length to test and is accepted.
            /// </summary>
            private bool _IsWithinSource(
                ISectionMarker<long> SectionMarker)
            {
                if (SectionMarker.Position < 0 ||
                    SectionMarker.Length < 0 ||
                    SectionMarker.Length > Int32.MaxValue)
                {
                    return false;
                }

                lock (_SourceLock)
                {
                    return !_Source.CanSeek ||
                        SectionMarker.Length <= _Source.Length - SectionMarker.Position;
                }
            }


            /// <summary>
            /// Picks the component type by the simple name of TComponentKey, so the interface and
            /// the class of each key kind reach the same markers. Along with the markers it returns
            /// a callback that releases one entry, by position and ID, for that component type. An
            /// unknown key type yields (false, null) and leaves Mappings null.
            /// </summary>
            private
            (
                bool Success,
                Action<long, Guid>? DisposeMapped
            ) _TryGetComponentKeyMappings<TComponentKey>(
                out IReadOnlyDictionary<Guid, ISectionMarker<long>>? Mappings)
                where TComponentKey : IComponentKey
            {
                Mappings = null;

                return typeof(TComponentKey).Name switch
                {
                    nameof(IModelComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IModel>(out Mappings), (Key, ID) => _DisposeEntry<IModel>(Key, ID)),

                    nameof(IContractMarkComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IContractMark>(out Mappings), (Key, ID) => _DisposeEntry<IContractMark>(Key, ID)),

                    nameof(IContractMarkItemComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IContractMarkItem>(out Mappings), (Key, ID) => _DisposeEntry<IContractMarkItem>(Key, ID)),

                    nameof(ModelComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IModel>(out Mappings), (Key, ID) => _DisposeEntry<IModel>(Key, ID)),

                    nameof(ContractMarkComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IContractMark>(out Mappings), (Key, ID) => _DisposeEntry<IContractMark>(Key, ID)),

                    nameof(ContractMarkItemComponentKey) =>
                        (_ComponentMap.TryGetSectionMarkers<IContractMarkItem>(out Mappings), (Key, ID) => _DisposeEntry<IContractMarkItem>(Key, ID)),

                    _ =>
                        (false, null)
                };
            }
            
            
            /// <summary>
            /// A key is released and returned only when transcoding consumed exactly the section
            /// length. If there is no data, or the read comes up short or long, default is returned
            /// and the section stays cached. DisposePredicate receives the section position.
            /// </summary>
            private TComponentKey _ReadDisposeComponentKeyEntry<TComponentKey>(
                ISectionMarker<long> SectionMarker,
                Action<long> DisposePredicate)
                where TComponentKey : IComponentKey
            {
                if (_TryGetComponentData(SectionMarker, out var data))
                {
                    var (readComponent, bytesRead) = Factories.Transcoder.Transcode<TComponentKey>(data);

                    if (SectionMarker.Length == (long)bytesRead)
                    {
                        DisposePredicate(SectionMarker.Position);

                        return readComponent;
                    }
                }

                return default;
            }
            

            /// <summary>
            /// Buffers go back to the pool before the dictionary is dropped. After this, every
            /// other public method throws ObjectDisposedException, the enumerating ones once they
            /// are enumerated.
            /// </summary>
            public void Dispose()
            {
                if (!_IsDisposed)
                {
                    foreach (var item in _ComponentsData)
                    {
                        MicrosoftMemory.ReturnBuffer(item.Value);
                    }

                    _ComponentsData.Clear();

                    _Source.Dispose();  //component provider owns, disposes of source

                    _ComponentsData = null;
                    _ComponentMap = null;
                    _Source = null;

                    _IsDisposed = true;

                    // Once disposed, the finalizer has nothing left to do.
                    GC.SuppressFinalize(this);
                }
            }


            /// <summary>
            /// The buffer given to Predicate is returned to the pool as soon as Predicate ends,
            /// even when it throws, so Predicate must not keep it. When the type has no markers or
            /// no data can be read, Predicate gets an empty array and nothing is released.
            /// </summary>
            public void PopComponentData<TComponent>(
                Guid ID,
                Action<byte[]> Predicate)
                where TComponent : IReadOnlyDocumentElement
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                if (_ComponentMap.TryGetSectionMarkers<TComponent>(out var mappings))
                {
                    if (_TryGetComponentData(mappings[ID], out byte[] data))
                    {
                        try
                        {
                            Predicate(data);
                        }
                        finally
                        {
                            _DisposeEntry<TComponent>(
                                mappings[ID].Position,
                                ID);
                        }
                    }
                    else
                        Predicate(_EmptyComponentData);
                }
                else
                    Predicate(_EmptyComponentData);
            }


            /// <summary>
            /// Releases the section only when transcoding consumed all of it. Otherwise, or when
            /// the type has no markers, default is returned and any cached data stays.
            /// </summary>
            public TComponent PopComponent<TComponent>(
                Guid ID)
                where TComponent : IReadOnlyDocumentElement
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                if (_ComponentMap.TryGetSectionMarkers<TComponent>(out var mappings) &&
                    _TryGetComponentData(mappings[ID], out var data))
                {
                    var (readComponent, bytesRead) = Factories.Transcoder.Transcode<TComponent>(data);

                    if (mappings[ID].Length == (Int64)bytesRead)
                    {
                        _DisposeEntry<TComponent>(mappings[ID].Position, ID);

                        return readComponent;
                    }
                }

                return default;
            }


            /// <summary>
            /// Sections are read but not released, so the yielded buffers stay owned by the cache
            /// and remain valid until popped or disposed. As an iterator, nothing runs, not even
            /// the disposed check, until enumeration starts.
            /// </summary>
            public IEnumerable<(Guid ID, byte[] ComponentData)> PeakComponentsData<TComponent>()
                where TComponent : IReadOnlyDocumentElement
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                if (_ComponentMap.TryGetSectionMarkers<TComponent>(out var mappings))
                {
                    foreach (var mapping in mappings)
                    {
                        if (_TryGetComponentData(mapping.Value, out var data))
                        {
                            yield return (mapping.Key, data);
                        }
                    }
                }
            }


            //IComponentProvider
            public IEnumerable<(Guid ID, TComponentKey Key)> PopComponentKeys<TComponentKey>()
                where TComponentKey : IComponentKey
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                // Each key is read and its section released only when enumeration reaches it, so
                // stopping early leaves the rest untouched. An unsupported key type yields
                // nothing.
                var (success, disposePredicate) = _TryGetComponentKeyMappings<TComponentKey>(out var mappings);

                if (success)
                {
                    foreach (var mapping in mappings)
                    {
                        yield return (mapping.Key,

                            _ReadDisposeComponentKeyEntry<TComponentKey>(
                                mapping.Value,
                                key => disposePredicate(key, mapping.Key)));
                    }
                }
            }

            //IComponentProvider
            public IEnumerable<(Guid ID, TComponentKey Key)> PopComponentKeysFor<TComponentKey>(
                IEnumerable<Guid> IDs)
                where TComponentKey : IComponentKey
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                // Yields keys only for the requested IDs, in the order given, and skips IDs
                // without a marker without any error.
                var (success, disposePredicate) = _TryGetComponentKeyMappings<TComponentKey>(out var Mappings);

                if (success)
                {
                    foreach (var ID in IDs)
                    {
                        if (Mappings.TryGetValue(ID, out var mapping))
                        {
                            yield return (ID,
                                _ReadDisposeComponentKeyEntry<TComponentKey>(
                                    mapping,
                                    key =>
                                    {
                                        disposePredicate(key, ID);
                                    }));
                        }
                    }
                }
            }


            public TComponentKey PopComponentKey<TComponentKey>(Guid ID)
                where TComponentKey : IComponentKey
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(nameof(IComponentProvider));


                // Returns default for an unsupported key type, an unknown ID, or a section whose
                // bytes do not transcode to exactly its length.
                var (success, disposePredicate) = _TryGetComponentKeyMappings<TComponentKey>(out var Mappings);
                
                if (success && Mappings.TryGetValue(ID, out var mapping))
                {
                    return _ReadDisposeComponentKeyEntry<TComponentKey>(mapping,
                        key => disposePredicate(key, ID));
                }

                return default;
            }
        }
    }
}
