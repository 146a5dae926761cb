/*
 * Abstract base for builders that turn a sequence of items into glTF version 2 asset containers.
 * Progress events come from AProgressEmitter<AggregateException>, while subclasses supply both a
 * whole-container Build and a BuildNode that adds nodes under an existing creator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Interop.Models;

using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders.Abstracts
{
    internal abstract class ACollectionAssetContainerBuilder<T>
        : AProgressEmitter<AggregateException>,
        IAssetContainerBuilder<IEnumerable<T>>
    {
        public abstract IAssetContainer Build(IEnumerable<T> Source);
        public abstract void BuildNode(IEnumerable<T> Source, IAssetContainerNodeCreator NodeCreator);
    }
}
