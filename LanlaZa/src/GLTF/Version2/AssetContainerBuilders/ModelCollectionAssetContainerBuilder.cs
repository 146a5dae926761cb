/*
 * Builds glTF version 2 asset content from several models. Build makes one unnamed container, then
 * in parallel adds one scene per model, named after it. A ModelAssetContainerBuilder fills each
 * scene with that model's nodes. BuildNode instead makes a single unnamed parent node under the
 * caller's creator and builds the models into it one after another. Progress from every per-model
 * builder is forwarded through the shared _ProgressEmitter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using RensazaGeometry.Extensions.RensazaDocument.Interfaces;

using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Factories;

using RensazaDocument.Interfaces;
using RensazaDocument.API.Interfaces;

using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Events.EventArguments;

using LanlaZa.Extensions;
using LanlaZa.Extensions.RensazaDocument.Interfaces;
using RensazaCommon.Extensions.System.Collections.Generic;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
    internal sealed class ModelCollectionAssetContainerBuilder
        : AProgressEmitter<AggregateException>,
        IAssetContainerBuilder<IEnumerable<IModel>>
    {
        private readonly CollectionAssetContainerBuilderProgressEmitter _ProgressEmitter;
        public ModelCollectionAssetContainerBuilder()
        {
            _ProgressEmitter = new CollectionAssetContainerBuilderProgressEmitter(
                InvokeOnProgressUpdated, IsOnProgressUpdatedSubscribedTo, 0.99f);
        }

        public IAssetContainer Build(IEnumerable<IModel> Source)
        {
            _ProgressEmitter.UpdateProgress(0.0f);
            IAssetContainer Result = null;
            try
            {
                // Both container arguments are null, so the container gets no name, unlike the
                // single-model builder, which passes one.
                Result = GLTFv2.GetAssetContainer(null, null);
                _ProgressEmitter.UpdateProgress(0.002f);
            }
            catch (Exception e)
            {
                _ProgressEmitter.Exceptions.Add(e);
            }

            if (_ProgressEmitter.Exceptions.IsEmpty)
            {
                Parallel.ForEach(Source, (IModel Model) =>
                {
                    // Each model is wrapped in its own try, so a failing model's exception is
                    // collected and the remaining models still get their scenes.
                    try
                    {
                        IAssetContainerScene SceneNodeCreator = Result.WithScene(Model.Name);
                        _BuildModelNode(Model, SceneNodeCreator);
                    }
                    catch (Exception e)
                    {
                        _ProgressEmitter.Exceptions.Add(e);
                    }
                });
            }

            _ProgressEmitter.PushProgressCompleteUpdate();
            return Result;
        }

        /// <summary>
        /// Unlike Build, nothing here is caught: an exception from NodeCreator.WithNode or from a
        /// model build reaches the caller, and the models after it are not built.
        /// </summary>
        public void BuildNode(IEnumerable<IModel> Source, IAssetContainerNodeCreator NodeCreator)
        {
            _ProgressEmitter.UpdateProgress(0.0f);
            IAssetContainerNode ParentNode = NodeCreator.WithNode(null);
            _ProgressEmitter.UpdateProgress(0.002f);
            Source.ForEach((IModel Model) => _BuildModelNode(Model, ParentNode));
            _ProgressEmitter.PushProgressCompleteUpdate();
        }

        /// <summary>
        /// A fresh builder per model keeps each model's recorded exceptions in that builder's own
        /// emitter. Its handler is attached before building, so all of its progress reaches this
        /// emitter.
        /// </summary>
        private void _BuildModelNode(IModel Element, IAssetContainerNodeCreator NodeCreator)
        {
            ModelAssetContainerBuilder Builder = new ModelAssetContainerBuilder();
            Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
            Builder.BuildNode(Element, NodeCreator);
        }
    }
}
