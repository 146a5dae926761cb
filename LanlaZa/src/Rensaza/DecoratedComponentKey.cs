/*
 * Holds an attribute-set ID as a key, and treats two keys as equal when their AttributesID GUIDs
 * are equal.
 */
using System;
using LanlaZa.Rensaza.Interfaces;
using RensazaDocument.Interfaces;

namespace LanlaZa.Rensaza
{
    internal sealed class DecoratedComponentKey : IDecoratedComponentKey
    {
        public DecoratedComponentKey(Guid AttributesID)
        {
            this.AttributesID = AttributesID;
        }

        public DecoratedComponentKey(IDecorated Decorated) : this(Decorated.Attributes.ID) { }

        public Guid AttributesID { get; }

        public bool Equals(IDecoratedComponentKey other) => AttributesID.Equals(other.AttributesID);
    }
}
