using System.Collections.Generic;
using RensazaCommon.ObjectModel.Interfaces;
using RensazaGLTF.Version2.Specification.Interfaces;

namespace RensazaGLTF.Version2.Interop.Models
{
    /// <summary>
    /// Tells materials apart by their values: name, metallic-roughness parameters, colours (channels and scale), alpha mode, alpha cutoff and sides.
    /// </summary>
    internal sealed class MaterialEqualityComparer : IEqualityComparer<IMaterial>
    {
        internal static readonly MaterialEqualityComparer _Instance = new MaterialEqualityComparer();

        public bool Equals(IMaterial x, IMaterial y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            return !(x is null) && !(y is null)
                   && x.Name == y.Name
                   && x.AlphaMode == y.AlphaMode
                   && x.AlphaCutoff.Equals(y.AlphaCutoff)
                   && x.DoubleSided == y.DoubleSided
                   && _Equals(x.EmissiveFactor, y.EmissiveFactor)
                   && _Equals(x.PbrMetallicRoughness, y.PbrMetallicRoughness);
        }

        public int GetHashCode(IMaterial obj)
            => unchecked(((obj.Name?.GetHashCode() ?? 0) * 397) ^ ((int)obj.AlphaMode * 31) ^ obj.AlphaCutoff.GetHashCode() ^ (obj.PbrMetallicRoughness?.MetallicFactor.GetHashCode() ?? 0));

        private static bool _Equals(IPBRMetallicRoughness x, IPBRMetallicRoughness y)
        {
            if (x is null || y is null)
            {
                return x is null && y is null;
            }

            return x.Name == y.Name
                   && x.MetallicFactor.Equals(y.MetallicFactor)
                   && x.RoughnessFactor.Equals(y.RoughnessFactor)
                   && _Equals(x.BaseColorFactor, y.BaseColorFactor)
                   && (x.BaseColorFactor is null || x.BaseColorFactor.Alpha.Equals(y.BaseColorFactor.Alpha));
        }

        private static bool _Equals(ISolidColour x, ISolidColour y)
        {
            if (x is null || y is null)
            {
                return x is null && y is null;
            }

            return x.Red.Equals(y.Red)
                   && x.Green.Equals(y.Green)
                   && x.Blue.Equals(y.Blue)
                   && (x.Scale is null
                       ? y.Scale is null
                       : !(y.Scale is null) && x.Scale.Min.Equals(y.Scale.Min) && x.Scale.Max.Equals(y.Scale.Max));
        }
    }
}
