using LanlaZa.Rensaza.DataObjects.Implementations;
using LanlaZa.Rensaza.DataObjects.Interfaces;
using LanlaZa.Rensaza.Interfaces;

namespace LanlaZa.Rensaza.Enums
{
    /// <summary>
    /// Defines a list of indices that the serializer uses for writing different rensaza components to memory.
    /// </summary>
    public enum RensazaComponentKey : byte
    {
        /// <summary>
        /// <see cref="IDataDocument{IEntityComponentProvider}"/> key.
        /// </summary>
        Document,
        /// <summary>
        /// <see cref="Model{IEntityComponentProvider}"/> key.
        /// </summary>
        Model,
        /// <summary>
        /// <see cref="ContractMark{IEntityComponentProvider}"/> key.
        /// </summary>
        ContractMark,
        /// <summary>
        /// <see cref="ContractMarkItem{IEntityComponentProvider}"/> key.
        /// </summary>
        ContractMarkItem,
        /// <summary>
        /// <see cref="DocumentMaterial"/> key.
        /// </summary>
        DocumentMaterial,
        /// <summary>
        /// <see cref="MarkItemGeometry"/> key.
        /// </summary>
        MarkItemGeometry,
        /// <summary>
        /// <see cref="AttributeSet"/> key.
        /// </summary>
        AttributeSet
    }
}
