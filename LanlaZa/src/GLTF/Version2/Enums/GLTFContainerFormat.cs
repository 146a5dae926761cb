using LanlaZa.GLTF.Version2.Interfaces;
using LanlaZa.Extensions.GLTF.Enums;

namespace LanlaZa.GLTF.Version2.Enums
{
    /// <summary>
    /// Instances of <see cref="IGLTFWriter{GLTFVersion,TSink}"/> produce either text or binary output, depending on the current value of this enum.
    /// </summary>
    public enum GLTFContainerFormat
    {
        /// <summary>
        /// Instances of <see cref="IGLTFWriter{GLTFVersion,TSink}"/> produce binary output.
        /// </summary>
        Binary
    }
}
