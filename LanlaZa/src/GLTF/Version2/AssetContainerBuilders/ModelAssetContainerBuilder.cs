/*
 * Builds glTF version 2 asset content from one model, either as a new container holding one scene
 * or as nodes under a caller's node creator. Both public methods report progress through
 * _ProgressEmitter, which also collects exceptions so they do not escape. _BuildNode creates one
 * node for the model and then processes its elements in parallel. Top-level contract marks, and
 * contract mark items with no parent mark, each go to their own sub-builder whose progress is
 * forwarded. Elements of any other kind are recorded as not-supported exceptions.
 */
using System;
using System.Threading.Tasks;

using RensazaGeometry.Extensions.RensazaDocument.Interfaces;

using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Interop.Interfaces;

using RensazaDocument.Interfaces;
using RensazaDocument.API.Interfaces;

using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Events.EventArguments;
using System.Resources;

using LanlaZa.Extensions.System.Enum;

using LanlaZa.Extensions;
using LanlaZa.Extensions.RensazaDocument.Interfaces;
using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using System.Diagnostics.CodeAnalysis;

using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

using RensazaCommon.Extensions.Linq.Expressions;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
    internal sealed class ModelAssetContainerBuilder
        : AProgressEmitter<AggregateException>,
        IAssetContainerBuilder<IModel>
    {
        /// <summary>
        /// Wraps this builder's own progress event, so its updates and those forwarded from
        /// sub-builders surface through OnProgressUpdated.
        /// </summary>
        private readonly CollectionAssetContainerBuilderProgressEmitter _ProgressEmitter;

        public ModelAssetContainerBuilder()
        {
            _ProgressEmitter = new CollectionAssetContainerBuilderProgressEmitter(
                InvokeOnProgressUpdated, IsOnProgressUpdatedSubscribedTo, 0.99f);
        }

        public IAssetContainer Build(IModel Source)
        {
            _ProgressEmitter.UpdateProgress(0.0f);

            IAssetContainer Result = null;
            IAssetContainerScene Scene = null;
            try
            {
                Result = GLTFv2.GetAssetContainer(null, Source._GetAssetContainerName());
                _ProgressEmitter.UpdateProgress(0.001f);
                Scene = Result.WithScene(Source.Name);
                _ProgressEmitter.UpdateProgress(0.002f);
            }
            catch (Exception e)
            {
                // The exception is stored rather than rethrown, so Build still completes and
                // returns Result, which stays null if the container itself could not be made.
                _ProgressEmitter.Exceptions.Add(e);
            }

            // Elements are built only when setup succeeded; on a setup failure Scene may be null.
            if (_ProgressEmitter.Exceptions.IsEmpty)
            {
                _BuildNode(Source, Scene);
            }
            _ProgressEmitter.PushProgressCompleteUpdate();
            // The container is returned even when element building recorded exceptions; callers
            // find those in the emitter's collection.
            return Result;
        }
        /// <summary>
        /// Builds under a caller-supplied creator without making a container or scene, so no setup
        /// step can stop element building here.
        /// </summary>
        public void BuildNode(IModel Source, IAssetContainerNodeCreator NodeCreator)
        {
            _ProgressEmitter.UpdateProgress(0.0f);

            _BuildNode(Source, NodeCreator);

            _ProgressEmitter.PushProgressCompleteUpdate();
        }

        private void _BuildNode(IModel Source, IAssetContainerNodeCreator NodeCreator)
        {
            IAssetContainerNode ElementNode = null;
            try
            {
                ElementNode = NodeCreator.WithNode(Source._GetAssetContainerNodeName());
                _ProgressEmitter.UpdateProgress(0.001f);
            }
            catch (Exception e)
            {
                _ProgressEmitter.Exceptions.Add(e);
            }

            // IsEmpty checks every exception this emitter has recorded, not only a failure from
            // creating the node.
            if (_ProgressEmitter.Exceptions.IsEmpty)
            {
                // The model is enumerated for its elements, which are processed concurrently. Each
                // handler returns its exception instead of throwing, so one failing element does
                // not stop the others.
                Parallel.ForEach(Source, ModelElement =>
                {
                    // The item test comes first, so an element that implements both interfaces is
                    // built as a contract mark item.
                    Exception Result =
                        ModelElement is IContractMarkItem ContractMarkItem
                            ? _BuildContractMarkItemNode(ContractMarkItem, ElementNode) : ModelElement is IContractMark ContractMark
                            ? _BuildContractMarkNode(ContractMark, ElementNode) : _HandleNotImplemented(ModelElement);
                    if(Result is not null)
                        _ProgressEmitter.Exceptions.Add(Result);
                });
            }

        }

        private Exception _BuildContractMarkNode(IContractMark Element, IAssetContainerNode NodeCreator)
        {
            // Marks that are not top level are skipped here and give null.
            if (Element.IsTopLevelContractMark)
            {
                try
                {
                    ContractMarkAssetContainerBuilder Builder = new ContractMarkAssetContainerBuilder();
                    // The handler is attached before BuildNode runs, so the sub-builder's progress
                    // is forwarded from its first update.
                    Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
                    Builder.BuildNode(Element, NodeCreator);
                }
                catch (Exception e)
                {
                    return e;
                }
            }
            return null;
        }
        private Exception _BuildContractMarkItemNode(IContractMarkItem Element, IAssetContainerNode NodeCreator)
        {
            // Items that belong to a contract mark are skipped; only items with no mark are built
            // directly under the model node.
            if (Element.ContractMark is null)
            {
                try
                {
                    ContractMarkItemAssetContainerBuilder Builder = new ContractMarkItemAssetContainerBuilder();
                    Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
                    Builder.BuildNode(Element, NodeCreator);
                }
                catch (Exception e)
                {
                    return e;
                }

            }
            return null;
        }
        /// <summary>
        /// The exception is created, not thrown, so the parallel loop can collect it. The message
        /// names the element's runtime type, or T when the element is null.
        /// </summary>
        private static Exception _HandleNotImplemented<T>(T ModelElement) where T : IModelElement
        {
            const ExceptionTypeTarget Target = ExceptionTypeTarget.NotImplementedException;
            const ExceptionMessageTemplate ErrorTemplate = ExceptionMessageTemplate.XTypeNotSupported;
            return ThrowHelper.GetException(Target, ThrowHelper.GetMessage(ErrorTemplate, ModelElement?.GetType() ?? typeof(T)),
                 nameof(BuildNode));
        }
    }
}
