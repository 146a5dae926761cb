/*
 * Identifies a component by its name, so two keys are equal when their names match under
 * invariant-culture comparison.
 */
using System;


using RensazaDocument.Interfaces;
using LanlaZa.Interfaces;
using LanlaZa.Rensaza.Interfaces;

namespace LanlaZa.Rensaza
{
    internal sealed class ComponentKey : IComponentKey, IEquatable<IComponentKey>
    {
        public ComponentKey(string Name)
        {
            this.Name = Name;
        }

        /// <summary>
        /// The name is read once here, so the key keeps it even if the component later reports
        /// another.
        /// </summary>
        public ComponentKey(IRensazaComponent Component)
            : this(Component.Name)
        { }

        public string Name { get; }


        /// <summary>
        /// Case-sensitive: "Core" and "core" make different keys.
        /// </summary>
        public bool Equals(IComponentKey other)
        {
            return string.Equals(this.Name, other.Name, StringComparison.InvariantCulture);
        }

        internal readonly static Guid[] _DefaultGuidArray = Array.Empty<Guid>();
    }
}
