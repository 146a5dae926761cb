using System;
using System.Collections.Generic;

namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Describes a <see cref="RensazaDocument.Interfaces.Model{IEntityComponentProvider}"/> in a file.
    /// </summary>
    public interface IModelComponentKey : IComponentKey, IDecoratedComponentKey, IEquatable<IModelComponentKey>
    {
        /// <summary>
        /// An <see cref="Array"/> of top level contract mark IDs belonging to this instance.
        /// </summary>
        IReadOnlyCollection<Guid> PrimaryContractMarkIDs { get; }
        /// <summary>
        /// An <see cref="Array"/> of top level contract mark item IDs belonging to this instance.
        /// </summary>
        IReadOnlyCollection<Guid> PrimaryContractMarkItemIDs { get; }
    }
}
