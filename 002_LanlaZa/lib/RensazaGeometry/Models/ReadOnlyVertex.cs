using System.Collections.Generic;
using RensazaGeometry.Interfaces;

namespace RensazaGeometry.Models
{
    /// <inheritdoc cref="IReadOnlyVertex{TCoordinate}"/>
    /// <remarks>Two vertices of equal positions and equal normals are equal.</remarks>
    public sealed class ReadOnlyVertex<TCoordinate> : IReadOnlyVertex<TCoordinate>
        where TCoordinate : IReadOnlyCoordinate
    {
        internal ReadOnlyVertex(TCoordinate Position, TCoordinate Normal)
        {
            this.Position = Position;
            this.Normal = Normal;
        }

        public TCoordinate Position { get; }

        public TCoordinate Normal { get; }

        public override bool Equals(object obj)
            => obj is ReadOnlyVertex<TCoordinate> Other
               && EqualityComparer<TCoordinate>.Default.Equals(Position, Other.Position)
               && EqualityComparer<TCoordinate>.Default.Equals(Normal, Other.Normal);

        public override int GetHashCode()
            => unchecked(((Position is null ? 0 : Position.GetHashCode()) * 397) ^ (Normal is null ? 0 : Normal.GetHashCode()));
    }
}
