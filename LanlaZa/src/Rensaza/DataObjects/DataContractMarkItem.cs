/*
 * A leaf contract-mark element built from a component key: it takes its name from the key, reads
 * attributes through a decorated resolver over the base set, and owns a geometry built from the
 * key's geometry ID.
 */
using RensazaDocument;
using RensazaDocument.Interfaces;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Abstracts;
using System;

namespace LanlaZa.Rensaza.DataObjects
{
    internal class DataContractMarkItem : ADecoratedContractMarkElement, IContractMarkItem
    {
        private readonly DataObjects.Interfaces.IDecoratedResolver _DecoratedResolver;

        public DataContractMarkItem(Guid ID, ContractMarkItemComponentKey Key, IComponentProvider ComponentProvider)
            : base(ID, Key.AttributesID)
        {
            // The resolver gets the base class's own set; the overridden Attributes cannot be read
            // before _DecoratedResolver is assigned.
            _DecoratedResolver = new DecoratedResolver(Key, ComponentProvider, base.Attributes);

            Name = Key.Name;

            // The geometry gets this item as its owner.
            Geometry = new DataContractMarkItemGeometry(Key.GeometryID, ComponentProvider, this);
        }

        public override IAttributeSet Attributes => _DecoratedResolver.Resolve;

        public IContractMarkItemGeometry Geometry { get; }
    }
}
