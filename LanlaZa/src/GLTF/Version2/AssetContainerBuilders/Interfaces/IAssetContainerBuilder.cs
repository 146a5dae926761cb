using System;
using RensazaDocument.Interfaces;
using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Interop.Enums;
using RensazaCommon.Events.Interfaces;
using RensazaGLTF;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces
{
    /// <summary>
    /// Describes a type that provides a method for converting a <typeparamref name="TSource" /> to a <seealso cref="IAssetContainer"/>.
    /// </summary>
    /// <typeparam name="TSource"><see cref="IDocumentElement"/> type.</typeparam>
    public interface IAssetContainerBuilder<in TSource> : IProgressEmitter<AggregateException>
    {
        /// <summary>
        /// Builds the desired <seealso cref="IAssetContainer"/>.
        /// </summary>
        /// <param name="Source">Source data to read.</param>
        IAssetContainer Build(TSource Source);

        /// <summary>
        /// Builds a node asset.
        /// </summary>
        /// <param name="Source">Source data to read.</param>
        /// <param name="NodeCreator">Node creator.</param>
        void BuildNode(TSource Source, IAssetContainerNodeCreator NodeCreator);
    }
}
