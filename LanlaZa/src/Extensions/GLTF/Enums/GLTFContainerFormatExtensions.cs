#nullable enable

using LanlaZa.GLTF.Version2.Enums;

namespace LanlaZa.Extensions.GLTF.Enums
{
    /// <summary>
    /// Additional methods for the <see cref="GLTFContainerFormat"/> enum.
    /// </summary>
    public static class GLTFContainerFormatExtensions
    {
        /// <summary>
        /// Gets the file extension for the current <see cref="GLTFContainerFormat"/> value.
        /// </summary>
        public static string GetFileExtension(this GLTFContainerFormat This) => This switch
        {
            GLTFContainerFormat.Binary => ".glb",
            _ => ".gltf"
        };
    }
}
