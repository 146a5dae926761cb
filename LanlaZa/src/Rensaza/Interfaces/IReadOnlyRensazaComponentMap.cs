using System;
using System.Collections.Generic;
using RensazaCommon.ObjectModel.Memory.Interfaces;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Enums;

namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Describes a type that can be used to query Rensaza Section Mark index magnitudes related to the components that it contains.
    /// </summary>
    public interface IReadOnlyRensazaComponentMap : IEquatable<IReadOnlyRensazaComponentMap>
    {
        /// <summary>
        /// Gets a collection of <see cref="RensazaComponentKey"/> values that this instance contains.
        /// </summary>
        IReadOnlyCollection<RensazaComponentKey> Keys { get; }

        /// <summary>
        /// Tries to get a readonly dictionary of <see cref="ISectionMarker{MagnitudeType}"/> instances that are of <see cref="RensazaComponentKey"/> type belonging to <typeparamref name="TComponent"/> type,
        /// which are keyed by the <see cref="Guid"/> ID of their respective <typeparamref name="TComponent"/> 'parent'.
        /// </summary>
        /// <typeparam name="TComponent">Component type key.</typeparam>
        bool TryGetSectionMarkers<TComponent>(out IReadOnlyDictionary<Guid, ISectionMarker<long>> SectionMarkers)
            where TComponent : IReadOnlyDocumentElement;

        /// <summary>
        /// Gets a readonly dictionary of <see cref="ISectionMarker{Int64}"/> instances that are of <paramref name="Key"/> type,
        /// which are keyed by the <see cref="Guid"/> ID of their respective Rensaza serializable objects.
        /// </summary>
        /// <param name="Key">Section marker key.</param>
        IReadOnlyDictionary<Guid, ISectionMarker<long>> this[RensazaComponentKey Key] { get; }
    }
}
