using System;

namespace AC.Shared.Geometry
{
    /// <summary>
    /// A point or direction in 3D space. Vector3 is an immutable value: two vectors with the same
    /// coordinates are equal.
    /// </summary>
    public readonly struct Vector3 : IEquatable<Vector3>
    {
        // Below this length a vector has no usable direction.
        private const double ZeroLength = 1e-12;

        /// <summary>Creates a vector from its three coordinates.</summary>
        /// <param name="X">The X coordinate.</param>
        /// <param name="Y">The Y coordinate.</param>
        /// <param name="Z">The Z coordinate.</param>
        public Vector3(double X, double Y, double Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        /// <summary>Creates a vector from an array of exactly three coordinates: X, Y and Z.</summary>
        /// <param name="Xyz">The coordinates, X first.</param>
        public Vector3(double[] Xyz)
        {
            X = Xyz[0];
            Y = Xyz[1];
            Z = Xyz[2];
        }

        /// <summary>Creates a copy of another vector.</summary>
        /// <param name="Other">The vector to copy.</param>
        public Vector3(Vector3 Other)
            : this(Other.X, Other.Y, Other.Z)
        {
        }

        /// <summary>The zero vector (0, 0, 0).</summary>
        public static Vector3 Zero => new Vector3(0.0, 0.0, 0.0);

        /// <summary>The unit vector along Y, (0, 1, 0).</summary>
        public static Vector3 YAxis => new Vector3(0.0, 1.0, 0.0);

        /// <summary>The unit vector along Z, (0, 0, 1).</summary>
        public static Vector3 ZAxis => new Vector3(0.0, 0.0, 1.0);

        /// <summary>The X coordinate.</summary>
        public double X { get; }

        /// <summary>The Y coordinate.</summary>
        public double Y { get; }

        /// <summary>The Z coordinate.</summary>
        public double Z { get; }

        internal double Length => Math.Sqrt(Dot(this, this));

        /// <summary>
        /// Gets the shortest-arc rotation that turns this direction onto <paramref name="Target"/>:
        /// about the axis this × target, by the angle between the two. For example, Y onto Z is a
        /// rotation of +90° about +X. Parallel directions give no rotation, and opposite
        /// directions a half turn about an axis perpendicular to this one.
        /// </summary>
        /// <param name="Target">The direction to turn onto. Only its direction counts.</param>
        /// <returns>The rotation.</returns>
        /// <exception cref="InvalidOperationException">Either vector has zero length.</exception>
        public Quaternion GetRotationTo(Vector3 Target)
        {
            Vector3 from = Normalised();
            Vector3 to = Target.Normalised();

            // The quaternion (1 + cos θ, sin θ · axis) is the rotation by θ about the axis, scaled
            // by 2·cos(θ/2); it needs no trigonometry, so right angles stay exact.
            double scalar = 1.0 + Dot(from, to);
            if (scalar < ZeroLength)
                return new Quaternion(0.0, from.GetAnyPerpendicular());

            return new Quaternion(scalar, Cross(from, to));
        }

        /// <summary>Gets a unit vector perpendicular to this one.</summary>
        /// <returns>A unit vector whose dot product with this vector is zero.</returns>
        /// <exception cref="InvalidOperationException">This vector has zero length.</exception>
        public Vector3 GetAnyPerpendicular()
        {
            Vector3 direction = Normalised();

            // Crossing with the coordinate axis least aligned with the direction keeps the result
            // well away from zero length.
            double ax = Math.Abs(direction.X), ay = Math.Abs(direction.Y), az = Math.Abs(direction.Z);
            Vector3 other = ax <= ay && ax <= az ? new Vector3(1.0, 0.0, 0.0)
                : ay <= az ? new Vector3(0.0, 1.0, 0.0)
                : new Vector3(0.0, 0.0, 1.0);

            return Cross(direction, other).Normalised();
        }

        /// <summary>Scales a vector by a factor.</summary>
        /// <param name="V">The vector.</param>
        /// <param name="S">The factor.</param>
        /// <returns>The vector with every coordinate multiplied by <paramref name="S"/>.</returns>
        public static Vector3 operator *(Vector3 V, double S)
        {
            return new Vector3(V.X * S, V.Y * S, V.Z * S);
        }

        /// <summary>Adds two vectors coordinate by coordinate.</summary>
        /// <param name="A">The first vector.</param>
        /// <param name="B">The second vector.</param>
        /// <returns>The sum.</returns>
        public static Vector3 operator +(Vector3 A, Vector3 B)
        {
            return new Vector3(A.X + B.X, A.Y + B.Y, A.Z + B.Z);
        }

        /// <summary>Tells whether two vectors have exactly the same coordinates.</summary>
        /// <param name="A">The first vector.</param>
        /// <param name="B">The second vector.</param>
        /// <returns>True when X, Y and Z are all equal.</returns>
        public static bool operator ==(Vector3 A, Vector3 B)
        {
            return A.Equals(B);
        }

        /// <summary>Tells whether two vectors differ in any coordinate.</summary>
        /// <param name="A">The first vector.</param>
        /// <param name="B">The second vector.</param>
        /// <returns>True when X, Y or Z differ.</returns>
        public static bool operator !=(Vector3 A, Vector3 B)
        {
            return !A.Equals(B);
        }

        /// <summary>Tells whether another vector has exactly the same coordinates.</summary>
        /// <param name="Other">The vector to compare with.</param>
        /// <returns>True when X, Y and Z are all equal.</returns>
        public bool Equals(Vector3 Other)
        {
            return X == Other.X && Y == Other.Y && Z == Other.Z;
        }

        /// <summary>Tells whether an object is a Vector3 with exactly the same coordinates.</summary>
        /// <param name="Obj">The object to compare with.</param>
        /// <returns>True for an equal Vector3.</returns>
        public override bool Equals(object Obj)
        {
            return Obj is Vector3 other && Equals(other);
        }

        /// <summary>Gets a hash code consistent with <see cref="Equals(Vector3)"/>.</summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = X.GetHashCode();
                hash = hash * 397 ^ Y.GetHashCode();
                return hash * 397 ^ Z.GetHashCode();
            }
        }

        internal static double Dot(Vector3 A, Vector3 B)
        {
            return A.X * B.X + A.Y * B.Y + A.Z * B.Z;
        }

        internal static Vector3 Cross(Vector3 A, Vector3 B)
        {
            return new Vector3(A.Y * B.Z - A.Z * B.Y, A.Z * B.X - A.X * B.Z, A.X * B.Y - A.Y * B.X);
        }

        internal Vector3 Normalised()
        {
            double length = Length;
            if (length < ZeroLength)
                throw new InvalidOperationException("A zero-length vector has no direction.");

            return this * (1.0 / length);
        }
    }
}
