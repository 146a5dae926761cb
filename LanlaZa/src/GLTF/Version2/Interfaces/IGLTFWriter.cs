using System.IO;
using RensazaGLTF;
using LanlaZa.IO.Interfaces;
using RensazaDocument.Interfaces;
using RensazaGLTF.Version2.Specification;
using RensazaGLTF.Version2.Interop;
using RensazaGLTF.Version2.Interop.Interfaces;
using LanlaZa.IO;
using RensazaGLTF.Version2.Specification.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;
using Microsoft.Extensions.Options;
using LanlaZa.GLTF.Version2.Enums;

namespace LanlaZa.GLTF.Version2.Interfaces
{
    /// <summary>
    /// Abstraction for writing instances of <typeparamref name="TSource"/> to .GLTF or .GLB files.
    /// </summary>
    /// <typeparam name="TSource">Any <see cref="IReadOnlyDocument"/>.</typeparam>
    /// <typeparam name="TSink">Destination <see cref="Stream"/> type.</typeparam>
    public interface IGLTFWriter<TSource, TSink> : IStreamWriter<TSource, TSink>
        where TSink : Stream
    {
        /// <summary>
        /// Gets or sets a value that controls whether buffers are merged when an asset is generated.
        /// </summary>
        bool MergeBuffers { get; set; }

        /// <summary>
        /// Gets or sets the container format of the serialized output.
        /// </summary>
        GLTFContainerFormat ContainerFormat { get; set; }
    }
}
