namespace AC.Shared.Geometry
{
    /// <summary>
    /// A rotation stored as a quaternion, as returned by <see cref="Vector3.GetRotationTo"/>. The
    /// quaternion need not have unit length: every non-zero multiple stands for the same rotation.
    /// </summary>
    public readonly struct Quaternion
    {
        private readonly double _W;
        private readonly Vector3 _V;

        internal Quaternion(double W, Vector3 V)
        {
            _W = W;
            _V = V;
        }

        /// <summary>
        /// Gets the rotation as a 3×3 matrix in SolidWorks' layout: row n is the image of axis n,
        /// and a point is rotated as a row vector, p' = p·M. For the rotation of Y onto Z this maps
        /// X to X, Y to Z and Z to −Y.
        /// </summary>
        /// <returns>The rotation matrix.</returns>
        public Matrix3 GetRotationMatrix()
        {
            double w = _W, x = _V.X, y = _V.Y, z = _V.Z;

            // Dividing by the squared length here stands for normalising the quaternion first.
            double s = 2.0 / (w * w + x * x + y * y + z * z);

            // Each row is the rotated coordinate axis.
            return new Matrix3(new[]
            {
                1.0 - s * (y * y + z * z), s * (x * y + w * z), s * (x * z - w * y),
                s * (x * y - w * z), 1.0 - s * (x * x + z * z), s * (y * z + w * x),
                s * (x * z + w * y), s * (y * z - w * x), 1.0 - s * (x * x + y * y),
            });
        }
    }
}
