using RensazaDocument.Interfaces;

namespace LanlaZa.Rensaza.DataObjects.Interfaces
{
    /// <summary>
    /// Describes a component that resolves its attributes.
    /// </summary>
    internal interface IDecoratedResolver
    {
        /// <summary>
        /// Gets a reference to the attributes that belong to this component.
        /// </summary>
        IAttributeSet Resolve { get; }
    }
}
