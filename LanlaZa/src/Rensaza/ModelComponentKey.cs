/*
 * Builds the matching key for a model from its name, its attribute-set ID, the IDs of its
 * top-level contract marks and the IDs of items not attached to any mark. Equality requires all
 * four parts to agree, and the two ID collections are compared through IsEquivalentTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Interfaces;
using RensazaCommon.Extensions.System.Collections.Generic;

namespace LanlaZa.Rensaza
{
    // Serialization specific
    // Two models considered equal based on:
    //    1) Name
    //    2) Attributes
    //    3) PrimaryContractMarkIDs (top-level IContractMark s in the Model)
    //    4) PrimaryContractMarkItemIDs (IContractMarkItem s in the Model without a ContractMark)

    internal sealed class ModelComponentKey : IModelComponentKey
    {
        private readonly IComponentKey          _ComponentKey;
        private readonly IDecoratedComponentKey _DecoratedComponentKey;

        /// <summary>
        /// Both ID lists stay null until their setters assign them.
        /// </summary>
        public ModelComponentKey(string Name, Guid AttributesID)
        {
            _ComponentKey           = new ComponentKey(Name);
            _DecoratedComponentKey  = new DecoratedComponentKey(AttributesID);
        }

        /// <summary>
        /// With marks A (top-level) and B (not top-level) and items X (no mark) and Y (in A), the
        /// lists become [A.ID] and [X.ID]. A model with no such marks or items gives empty arrays
        /// rather than null, unlike ContractMarkComponentKey.
        /// </summary>
        public ModelComponentKey(IModel Model) : this(Model.Name, Model.Attributes.ID)
        {
            PrimaryContractMarkIDs      = Model.ContractMarks.Where(x => x.IsTopLevelContractMark).Select(x => x.ID).ToArray();
            PrimaryContractMarkItemIDs  = Model.ContractMarkItems.Where(x => (x.ContractMark == null)).Select(x => x.ID).ToArray();
        }

        public IReadOnlyCollection<Guid> PrimaryContractMarkIDs     { get; set; }
        public IReadOnlyCollection<Guid> PrimaryContractMarkItemIDs { get; set; }

        public string Name => _ComponentKey.Name;

        public Guid AttributesID => _DecoratedComponentKey.AttributesID;

        public bool Equals(IComponentKey other) => _ComponentKey.Equals(other);

        public bool Equals(IDecoratedComponentKey other) => _DecoratedComponentKey.Equals(other);

        public bool Equals(IModelComponentKey other)
        {
            return _ComponentKey.Equals((IComponentKey)other) && _DecoratedComponentKey.Equals((IDecoratedComponentKey)other) && PrimaryContractMarkIDs.IsEquivalentTo(other.PrimaryContractMarkIDs) && PrimaryContractMarkItemIDs.IsEquivalentTo(other.PrimaryContractMarkItemIDs);
        }
    }
}
