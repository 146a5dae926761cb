/*
 * Keeps, for each kind of document element, a thread-safe map from element ID to a section marker
 * over long positions. Generic methods turn their type argument into a component key through
 * RensazaResources._ComponentKeyMap, then work on the inner map for that key: AddOrUpdate creates
 * it when needed, Remove deletes from it and drops it once empty, and Update expects it to exist
 * already. Readers get either a snapshot of the keys or the live inner maps. Equality compares
 * keys, counts and each marker, and every Equals overload routes through the read-only interface
 * version.
 */
using RensazaCommon.ObjectModel.Memory;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Enums;
using LanlaZa.Rensaza.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RensazaCommon.Extensions.System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.Rensaza
{
    internal sealed class RensazaComponentMap : IRensazaComponentMap, IEquatable<RensazaComponentMap>
    {
        /// <summary>
        /// The outer key is the component kind and the inner key is the element ID.
        /// </summary>
        private readonly ConcurrentDictionary<RensazaComponentKey, ConcurrentDictionary<Guid, ISectionMarker<long>>> _Content;
        public RensazaComponentMap() : this(new ConcurrentDictionary<RensazaComponentKey, ConcurrentDictionary<Guid, ISectionMarker<long>>>()) { }
        /// <summary>
        /// Stores the given dictionary itself, so later changes made through either reference are
        /// shared.
        /// </summary>
        public RensazaComponentMap(ConcurrentDictionary<RensazaComponentKey, ConcurrentDictionary<Guid, ISectionMarker<long>>> Content)
        {
            _Content = Content;
        }
        /// <summary>
        /// Each inner dictionary is copied into a new ConcurrentDictionary, so later changes to the
        /// source inner dictionaries do not reach this map.
        /// </summary>
        public RensazaComponentMap(Dictionary<RensazaComponentKey, Dictionary<Guid, ISectionMarker<long>>> Content)
        {
            _Content = new ConcurrentDictionary<RensazaComponentKey, ConcurrentDictionary<Guid, ISectionMarker<long>>>(
                Content.ForEach(x =>
                {
                    return new KeyValuePair<RensazaComponentKey, ConcurrentDictionary<Guid, ISectionMarker<long>>>(x.Key
                    , new ConcurrentDictionary<Guid, ISectionMarker<long>>(x.Value.AsEnumerable()));
                }));
        }
        /// <summary>
        /// Builds an empty map before the call, and that map is discarded if the key is already
        /// present.
        /// </summary>
        private ConcurrentDictionary<Guid, ISectionMarker<long>> _AddReturnKeyMarkerMap(RensazaComponentKey ComponentKey)
        {
            ConcurrentDictionary<Guid, ISectionMarker<long>> sectionMarkers = new ConcurrentDictionary<Guid, ISectionMarker<long>>();
            // A map another thread added first for the same key is the one returned.
            return _Content.GetOrAdd(ComponentKey, sectionMarkers);
        }
        public IReadOnlyCollection<RensazaComponentKey> Keys
        {
            get
            {
                // ToArray hands back a snapshot, so kinds added or removed later do not change a
                // collection already returned.
                return _Content.Keys.ToArray();
            }
        }


        public void AddOrUpdate<TComponent>(TComponent Component, ISectionMarker<long> Marker) where TComponent : IReadOnlyDocumentElement
        {
            // The key comes from the type argument, not from Component's runtime type, so an
            // element passed as a base type is filed under that base type's key.
            RensazaComponentKey key = RensazaResources._ComponentKeyMap[typeof(TComponent)];
            ConcurrentDictionary<Guid, ISectionMarker<long>> components = _Content.ContainsKey(key) ? _Content[key] : _AddReturnKeyMarkerMap(key);
            // TryAdd fails only when the ID is already present; the indexer then overwrites the
            // old marker, so either way the given marker ends up stored.
            if (!components.TryAdd(Component.ID, Marker))
            {
                components[Component.ID] = Marker;
            }
        }
        public bool Remove<TComponent>(Guid ID) where TComponent : IReadOnlyDocumentElement

        {
            RensazaComponentKey key = RensazaResources._ComponentKeyMap[typeof(TComponent)];
            bool success = false;
            if (_Content.ContainsKey(key))
            {
                var dictionary = _Content[key];
                success = dictionary.TryRemove(ID, out var _);
                // Dropping an emptied inner map keeps Keys from listing that kind after its last
                // marker is removed; Remove returns false when the kind or the ID is absent.
                if (dictionary.IsEmpty)
                {
                    _Content.TryRemove(key, out var _);
                }
            }
            return success;
        }
        /// <summary>
        /// Returns the live inner map and throws KeyNotFoundException for an absent key.
        /// </summary>
        public IReadOnlyDictionary<Guid, ISectionMarker<long>> this[RensazaComponentKey Key] => _Content[Key];
        public bool TryGetSectionMarkers<TComponent>(out IReadOnlyDictionary<Guid, ISectionMarker<long>> SectionMarkers) where TComponent : IReadOnlyDocumentElement
        {
            RensazaComponentKey key = RensazaResources._ComponentKeyMap[typeof(TComponent)];
            // SectionMarkers is null whenever the method returns false; on true it is the live
            // inner map, not a copy.
            SectionMarkers = null;
            if (_Content.ContainsKey(key))
            {
                SectionMarkers = _Content[key];
                return true;
            }
            return false;
        }
        public void Update<TComponent>(TComponent Component, ISectionMarker<long> Marker) where TComponent : IReadOnlyDocumentElement
        {
            // Unlike AddOrUpdate, this does not create the inner map, so the indexer throws
            // KeyNotFoundException when no marker of this kind exists.
            var components = _Content[RensazaResources._ComponentKeyMap[typeof(TComponent)]];
            components[Component.ID] = Marker;
        }
        /// <summary>
        /// The default comparer means marker equality is decided by the marker type's own Equals.
        /// </summary>
        private static readonly EqualityComparer<ISectionMarker<long>> _SectionMarkerEqualityComparer = EqualityComparer<ISectionMarker<long>>.Default;
        public bool Equals([AllowNull] IReadOnlyRensazaComponentMap other)
        {
            // Keys must match in the order each map enumerates them, not just as sets.
            bool areEqual = other != null && Keys.SequenceEqual(other.Keys);
            if (areEqual)
            {
                foreach (RensazaComponentKey key in Keys)
                {
                    ConcurrentDictionary<Guid, ISectionMarker<long>> thisComponents = _Content[key];
                    IReadOnlyDictionary<Guid, ISectionMarker<long>> otherComponents = other[key];
                    // Example: both maps hold kind K with two IDs each, but one ID's marker
                    // differs; the counts pass here, and the TryGetValue check below fails, giving
                    // false.
                    if (thisComponents.Count != otherComponents.Count)
                    {
                        areEqual = false;
                        break;
                    }
                    else
                    {
                        foreach (KeyValuePair<Guid, ISectionMarker<long>> thisComponent in thisComponents)
                        {
                            if (!otherComponents.TryGetValue(thisComponent.Key, out ISectionMarker<long> otherComponent) || !_SectionMarkerEqualityComparer.Equals(thisComponent.Value, otherComponent))
                            {
                                areEqual = false;
                                break;
                            }
                        }
                        if (!areEqual)
                        {
                            break;
                        }
                    }
                }
            }
            return areEqual;
        }

        public bool Equals([AllowNull] IRensazaComponentMap other) => Equals((IReadOnlyRensazaComponentMap)other);

        public bool Equals([AllowNull] RensazaComponentMap other) => Equals((IReadOnlyRensazaComponentMap)other);

        /// <summary>
        /// An object that is not an IReadOnlyRensazaComponentMap becomes null through as and
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as IReadOnlyRensazaComponentMap);
    }
}
