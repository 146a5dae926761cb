/*
 * Forms the matching key for a contract mark item from its name, attribute-set ID and geometry ID.
 * Name and attribute checks go to held ComponentKey and DecoratedComponentKey instances; the
 * geometry ID is stored and compared directly.
 */
using System;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Interfaces;

namespace LanlaZa.Rensaza
{
    // Serialization specific
    // Two contract mark items considered equal based on:
    //    1) Name
    //    2) Attributes
    //    3) Geometry ID

    internal sealed class ContractMarkItemComponentKey : IContractMarkItemComponentKey
    {
        private readonly IComponentKey          _ComponentKey;
        private readonly IDecoratedComponentKey _DecoratedComponentKey;

        public ContractMarkItemComponentKey(string Name, Guid AttributesID, Guid GeometryID)
        {
            this.GeometryID         = GeometryID;
            _ComponentKey           = new ComponentKey(Name);
            _DecoratedComponentKey  = new DecoratedComponentKey(AttributesID);
        }

        /// <summary>
        /// Reads Name, Attributes.ID and Geometry.ID from the item and passes them to the
        /// value-based constructor.
        /// </summary>
        public ContractMarkItemComponentKey(IContractMarkItem ContractMarkItem) : this(ContractMarkItem.Name, ContractMarkItem.Attributes.ID, ContractMarkItem.Geometry.ID)
        {
        }

        public Guid GeometryID { get; }

        public string Name => _ComponentKey.Name;

        public Guid AttributesID => _DecoratedComponentKey.AttributesID;

        public bool Equals(IComponentKey other) => _ComponentKey.Equals(other);

        public bool Equals(IDecoratedComponentKey other) => _DecoratedComponentKey.Equals(other);

        /// <summary>
        /// Geometry IDs are compared first; two items with the same name and attributes but
        /// different geometry do not match.
        /// </summary>
        public bool Equals(IContractMarkItemComponentKey other) => GeometryID.Equals(other.GeometryID) && _ComponentKey.Equals((IComponentKey)other) && _DecoratedComponentKey.Equals((IDecoratedComponentKey)other);
    }
}
