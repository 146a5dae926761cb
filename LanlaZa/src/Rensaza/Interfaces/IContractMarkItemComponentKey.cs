using System;

namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Describes a <see cref="IContractMarkItem"/> in a file.
    /// </summary>
    public interface IContractMarkItemComponentKey : IComponentKey, IDecoratedComponentKey, IEquatable<IContractMarkItemComponentKey>
    {
        /// <summary>
        /// Gets the Guid of the stored geometry.
        /// </summary>
        Guid GeometryID { get; }
    }
}
