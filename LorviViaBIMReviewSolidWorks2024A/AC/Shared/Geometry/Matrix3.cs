namespace AC.Shared.Geometry
{
    /// <summary>
    /// A 3×3 linear transform in SolidWorks' layout: the nine values a to i are stored row by row,
    /// row n is the image of coordinate axis n, and a point is transformed as a row vector,
    /// p' = p·M, that is x' = a·x + d·y + g·z, y' = b·x + e·y + h·z, z' = c·x + f·y + i·z.
    /// Matrix3 is a value: copies are independent.
    /// </summary>
    public readonly struct Matrix3
    {
        private readonly double _A, _B, _C;
        private readonly double _D, _E, _F;
        private readonly double _G, _H, _I;

        /// <summary>Creates a matrix from nine values a to i, row by row, as in SolidWorks' transform arrays.</summary>
        /// <param name="Values">The nine values; the first three are the image of the X axis.</param>
        public Matrix3(double[] Values)
        {
            _A = Values[0]; _B = Values[1]; _C = Values[2];
            _D = Values[3]; _E = Values[4]; _F = Values[5];
            _G = Values[6]; _H = Values[7]; _I = Values[8];
        }

        internal static Matrix3 Scale(double S)
        {
            return new Matrix3(new[] { S, 0.0, 0.0, 0.0, S, 0.0, 0.0, 0.0, S });
        }

        // Row-vector product: the point's coordinates weight the rows.
        internal Vector3 Transform(Vector3 P)
        {
            return new Vector3(
                P.X * _A + P.Y * _D + P.Z * _G,
                P.X * _B + P.Y * _E + P.Z * _H,
                P.X * _C + P.Y * _F + P.Z * _I);
        }

        // Applying Left then Right to a row vector is p·Left·Right, so each row of the product is
        // a row of Left transformed by Right.
        internal static Matrix3 Multiply(Matrix3 Left, Matrix3 Right)
        {
            Vector3 row1 = Right.Transform(new Vector3(Left._A, Left._B, Left._C));
            Vector3 row2 = Right.Transform(new Vector3(Left._D, Left._E, Left._F));
            Vector3 row3 = Right.Transform(new Vector3(Left._G, Left._H, Left._I));

            return new Matrix3(new[] { row1.X, row1.Y, row1.Z, row2.X, row2.Y, row2.Z, row3.X, row3.Y, row3.Z });
        }
    }
}
