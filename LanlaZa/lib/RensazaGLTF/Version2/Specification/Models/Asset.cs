using RensazaGLTF.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;

namespace RensazaGLTF.Version2.Specification.Models
{
    /// <inheritdoc cref="IAsset"/>
    public sealed class Asset : IAsset
    {
        /// <summary>
        /// Values are stored exactly as given, with no validation; only code in this assembly can
        /// construct one.
        /// </summary>
        internal Asset(string Copyright, string Generator, GLTFVersion Version)
        {
            this.Copyright = Copyright;
            this.Generator = Generator;
            this.Version = Version;
        }

        public string Copyright { get; }

        public string Generator { get; }

        public GLTFVersion Version { get; }
    }
}
