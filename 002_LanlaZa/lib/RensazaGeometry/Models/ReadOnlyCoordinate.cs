using RensazaGeometry.Interfaces;

namespace RensazaGeometry.Models
{
    /// <inheritdoc cref="IReadOnlyCoordinate2D"/>
    /// <remarks>Two coordinates of the same values are equal.</remarks>
    public sealed class ReadOnlyCoordinate2D : IReadOnlyCoordinate2D
    {
        internal ReadOnlyCoordinate2D(float X, float Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public float X { get; }

        public float Y { get; }

        public override bool Equals(object obj)
            => obj is ReadOnlyCoordinate2D Other && X.Equals(Other.X) && Y.Equals(Other.Y);

        public override int GetHashCode()
            => unchecked((X.GetHashCode() * 397) ^ Y.GetHashCode());
    }

    /// <inheritdoc cref="IReadOnlyCoordinate3D"/>
    /// <remarks>Two coordinates of the same values are equal.</remarks>
    public sealed class ReadOnlyCoordinate3D : IReadOnlyCoordinate3D
    {
        internal ReadOnlyCoordinate3D(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        public float X { get; }

        public float Y { get; }

        public float Z { get; }

        public override bool Equals(object obj)
            => obj is ReadOnlyCoordinate3D Other && X.Equals(Other.X) && Y.Equals(Other.Y) && Z.Equals(Other.Z);

        public override int GetHashCode()
            => unchecked((((X.GetHashCode() * 397) ^ Y.GetHashCode()) * 397) ^ Z.GetHashCode());
    }
}
