using System;
using RensazaDocument.Interfaces;
using RensazaCommon.ObjectModel.Memory.Interfaces;

namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Describes a decorated component in a file.
    /// </summary>
    public interface IDecoratedComponentKey : IEquatable<IDecoratedComponentKey>
    {
        /// <summary>
        /// Gets <see cref="Guid"/> of the attribute matrix.
        /// </summary>
        Guid AttributesID { get; }
    }
}
