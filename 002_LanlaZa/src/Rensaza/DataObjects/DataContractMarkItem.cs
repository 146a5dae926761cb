using RensazaDocument;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Abstracts;
using System;

namespace LanlaZa.Rensaza.DataObjects
{
    /// <summary>
    /// Leaf element with lazily resolved attributes and a geometry built from the key's GeometryID.
    /// </summary>
    internal class DataContractMarkItem : ADecoratedContractMarkElement, IContractMarkItem
    {
        private readonly DataObjects.Interfaces.IDecoratedResolver _DecoratedResolver;

        public DataContractMarkItem(Guid ID, ContractMarkItemComponentKey Key, IComponentProvider ComponentProvider)
            : base(ID, Key.AttributesID)
        {
            // Attributes is read before _DecoratedResolver is assigned, so the resolver gets the
            // base class value.
            _DecoratedResolver = new DecoratedResolver(Key, ComponentProvider, Attributes);

            Name = Key.Name;

            // The geometry receives this item as its owner.
            Geometry = new DataContaractMarkItemGeometry(Key.GeometryID, ComponentProvider, this);
        }

        public override IAttributeSet Attributes => _DecoratedResolver.Resolve;

        public IContractMarkItemGeometry Geometry { get; }
    }
}
