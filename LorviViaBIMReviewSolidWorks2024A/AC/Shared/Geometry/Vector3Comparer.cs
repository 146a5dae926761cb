using System.Collections.Generic;

namespace AC.Shared.Geometry
{
    /// <summary>
    /// Compares vectors with a tolerance: two vectors are equal when the distance between them is
    /// at most the tolerance. Such equality is not transitive, so this comparer suits lookups of
    /// points that are either near-equal or well apart.
    /// </summary>
    public sealed class Vector3Comparer : IEqualityComparer<Vector3>
    {
        private readonly double _Tolerance;

        /// <summary>Creates a comparer with the given tolerance, in the units of the vectors compared.</summary>
        /// <param name="Tolerance">The largest distance at which two vectors count as equal; zero or more.</param>
        public Vector3Comparer(double Tolerance)
        {
            _Tolerance = Tolerance;
        }

        /// <summary>Tells whether two vectors are within the tolerance of each other.</summary>
        /// <param name="A">The first vector.</param>
        /// <param name="B">The second vector.</param>
        /// <returns>True when the distance between them is at most the tolerance.</returns>
        public bool Equals(Vector3 A, Vector3 B)
        {
            return (A + B * -1.0).Length <= _Tolerance;
        }

        /// <summary>
        /// Gets the same hash code for every vector, because vectors within the tolerance must
        /// hash alike wherever they lie; any finer hash would split some near-equal pairs.
        /// </summary>
        /// <param name="V">The vector.</param>
        /// <returns>Always 0.</returns>
        public int GetHashCode(Vector3 V)
        {
            return 0;
        }
    }
}
