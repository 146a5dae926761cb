/*
 * Builds the matching key for a contract mark from its name, attribute-set ID, top-level flag and
 * the IDs of child marks and items that point back to it. Name and attribute checks go to held
 * ComponentKey and DecoratedComponentKey instances, while the flag and the two ID lists are
 * compared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Interfaces;
using RensazaCommon.ObjectModel.Interfaces;

namespace LanlaZa.Rensaza
{
    // Serialization specific
    // Two contract marks considered equal based on:
    //    1) Name
    //    2) Attributes
    //    3) IsTopLevelContractMark
    //    4) IReadOnlyCollection<Guid> PrimaryContractMarkIDs
    //    5) IReadOnlyCollection<Guid> PrimaryContractMarkItemIDs

    internal sealed class ContractMarkComponentKey : IContractMarkComponentKey
    {
        private readonly IComponentKey          _ComponentKey;
        private readonly IDecoratedComponentKey _DecoratedComponentKey;

        public ContractMarkComponentKey(string Name, Guid AttributesID, bool IsTopLevelContractMark)
        {
            this.IsTopLevelContractMark = IsTopLevelContractMark;
            _ComponentKey               = new ComponentKey(Name);
            _DecoratedComponentKey      = new DecoratedComponentKey(AttributesID);
        }

        /// <summary>
        /// Chains to the value-based constructor first, then fills the two ID lists; the
        /// value-based constructor alone leaves them null until the setters assign them.
        /// </summary>
        public ContractMarkComponentKey(IContractMark ContractMark) : this(ContractMark.Name, ContractMark.Attributes.ID, ContractMark.IsTopLevelContractMark)
        {
            PrimaryContractMarkIDs      = _GetPrimary(ContractMark, ContractMark.ContractMarks);
            PrimaryContractMarkItemIDs  = _GetPrimary(ContractMark, ContractMark.ContractMarkItems);
        }

        /// <summary>
        /// Keeps the IDs of non-null elements whose ContractMark equals the owning mark, in
        /// collection order; three children where two reference this mark yield a two-ID array. An
        /// empty input or no match gives null, so such a key matches one whose lists were never
        /// set.
        /// </summary>
        private static IReadOnlyCollection<Guid> _GetPrimary(IContractMark ContractMark, IReadOnlyCollection<IContractMarkElement> ContractMarkElements)
        {
            if (ContractMarkElements.Count > 0)
            {
                IReadOnlyCollection<Guid> ids = ContractMarkElements.Where(x => (x != null) && ContractMark.Equals(x.ContractMark)).Select(x => x.ID).ToArray();

                if (ids.Count > 0)
                {
                    return ids;
                }
            }
            return null;
        }

        /// <summary>
        /// Two nulls or the same instance match; otherwise both must be non-null with the same IDs
        /// in the same order, so [a, b] and [b, a] differ.
        /// </summary>
        private static bool _AreEquivalent(IReadOnlyCollection<Guid> a, IReadOnlyCollection<Guid> b) => (a == b) || ((a != null) && (b != null) && a.SequenceEqual(b));

        public bool IsTopLevelContractMark { get; }

        public IReadOnlyCollection<Guid> PrimaryContractMarkIDs     { get; set; }
        public IReadOnlyCollection<Guid> PrimaryContractMarkItemIDs { get; set; }

        public string Name => _ComponentKey.Name;

        public Guid AttributesID => _DecoratedComponentKey.AttributesID;

        public bool Equals(IComponentKey other) => _ComponentKey.Equals(other);

        public bool Equals(IDecoratedComponentKey other) => _DecoratedComponentKey.Equals(other);

        /// <summary>
        /// Name and attributes are checked first and the method returns false at the first
        /// mismatch, so the ID lists are only compared once those agree.
        /// </summary>
        public bool Equals(IContractMarkComponentKey other)
        {
            if (_ComponentKey.Equals((IComponentKey)other) && _DecoratedComponentKey.Equals((IDecoratedComponentKey)other))
            {
                if (IsTopLevelContractMark.Equals(other.IsTopLevelContractMark) && _AreEquivalent(PrimaryContractMarkIDs, other.PrimaryContractMarkIDs))
                {
                    return _AreEquivalent(PrimaryContractMarkItemIDs, other.PrimaryContractMarkItemIDs);
                }
            }
            return false;
        }
    }
}
