using System.ComponentModel;

namespace RensazaGLTF.Enums
{
    /// <summary>
    /// A version of the glTF specification; the description of each member is the version as glTF writes it (<c>asset.version</c>).
    /// </summary>
    public enum GLTFVersion
    {
        /// <summary>
        /// glTF 2.0.
        /// </summary>
        [Description("2.0")]
        Version2,
    }
}
