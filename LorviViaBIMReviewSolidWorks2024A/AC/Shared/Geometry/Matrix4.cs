namespace AC.Shared.Geometry
{
    /// <summary>
    /// An affine transform: a 3×3 linear part (<see cref="Matrix3"/>, SolidWorks' layout) followed
    /// by a translation. A point is transformed as a row vector, p' = p·M + t. Matrix4 is a value:
    /// copies, including each read of <see cref="Identity"/>, are independent. The default value
    /// has an all-zero linear part; start from <see cref="Identity"/> instead.
    /// </summary>
    public struct Matrix4
    {
        /// <summary>Gets a new identity transform: no rotation, scale 1, no translation.</summary>
        public static Matrix4 Identity => new Matrix4 { Matrix3 = Matrix3.Scale(1.0), Translation = Vector3.Zero };

        /// <summary>The linear part (rotation and scale). Setting it leaves the translation unchanged.</summary>
        public Matrix3 Matrix3 { get; set; }

        /// <summary>The translation, applied after the linear part. Setting it leaves the linear part unchanged.</summary>
        public Vector3 Translation { get; set; }

        /// <summary>Gets a uniform scale about the origin, with no translation.</summary>
        /// <param name="S">The scale factor.</param>
        /// <returns>The scale transform.</returns>
        public static Matrix4 ScaleMatrix(double S)
        {
            return new Matrix4 { Matrix3 = Matrix3.Scale(S), Translation = Vector3.Zero };
        }

        /// <summary>
        /// Combines two transforms; the left one applies first, p·A·B. For example, M × ScaleMatrix(s)
        /// has the linear part of M times s and the translation of M times s.
        /// </summary>
        /// <param name="A">The transform applied first.</param>
        /// <param name="B">The transform applied second.</param>
        /// <returns>The combined transform.</returns>
        public static Matrix4 operator *(Matrix4 A, Matrix4 B)
        {
            return new Matrix4
            {
                Matrix3 = Matrix3.Multiply(A.Matrix3, B.Matrix3),
                Translation = B * A.Translation,
            };
        }

        /// <summary>
        /// Transforms a point: the linear part, then the translation. With the matrix values a to i
        /// and translation t, x' = a·x + d·y + g·z + tx, y' = b·x + e·y + h·z + ty,
        /// z' = c·x + f·y + i·z + tz.
        /// </summary>
        /// <param name="M">The transform.</param>
        /// <param name="P">The point.</param>
        /// <returns>The transformed point.</returns>
        public static Vector3 operator *(Matrix4 M, Vector3 P)
        {
            return M.Matrix3.Transform(P) + M.Translation;
        }

        // Transforms a direction: the linear part only.
        internal Vector3 TransformDirection(Vector3 V)
        {
            return Matrix3.Transform(V);
        }
    }
}
