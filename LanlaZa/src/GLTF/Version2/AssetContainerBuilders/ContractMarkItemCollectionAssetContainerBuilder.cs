/*
 * Builds a glTF 2.0 asset container from a set of contract-mark items, or adds them to an existing
 * node, running one fresh ContractMarkItemAssetContainerBuilder per item in parallel. Build first
 * creates the container and a scene named from the collection, then attaches every item node to
 * that scene. BuildNode attaches the item nodes straight to the given NodeCreator, with no
 * intermediate node. Progress from each item builder is funnelled into this builder's emitter.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;

using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;

using RensazaDocument.Interfaces;

using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Interop.Interfaces;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using LanlaZa.Extensions.RensazaDocument.Interfaces;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
	internal sealed class ContractMarkItemCollectionAssetContainerBuilder
		: AProgressEmitter<AggregateException>, IAssetContainerBuilder<IEnumerable<IContractMarkItem>>
	{
		#region Fields

		private readonly CollectionAssetContainerBuilderProgressEmitter _ProgressEmitter;

		#endregion Fields

		#region Constructors

		public ContractMarkItemCollectionAssetContainerBuilder() : base()
		{
			_ProgressEmitter = new CollectionAssetContainerBuilderProgressEmitter(
				base.InvokeOnProgressUpdated,
				base.IsOnProgressUpdatedSubscribedTo,
				0.99f);
		}

		#endregion Constructors

		#region Methods

		public IAssetContainer Build(IEnumerable<IContractMarkItem> Source)
		{
			IAssetContainer AssetContainer = null;
			IAssetContainerScene ResultScene = null;

			_ProgressEmitter.UpdateProgress(0);

			try
			{
				AssetContainer = GLTFv2.GetAssetContainer(Source._GetCollectionAssetContainerName<IContractMarkItem>(), null);
				_ProgressEmitter.UpdateProgress(0.001f);

				ResultScene = AssetContainer.WithScene(Source._GetCollectionAssetContainerSceneName<IContractMarkItem>());
				_ProgressEmitter.UpdateProgress(0.002f);
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }

			_ProgressEmitter.UpdateProgress(0.003f);

			// Item nodes are built only when container and scene creation recorded no exception.
			if(_ProgressEmitter.Exceptions.IsEmpty)
			{
				Parallel.ForEach
				(
					source: Source,
					body: delegate(IContractMarkItem Element)
					{
						_BuildContractMarkItemNode(Element, ResultScene);
					}
				);
			}

			_ProgressEmitter.PushProgressCompleteUpdate();

			return AssetContainer;
		}

		public void BuildNode(IEnumerable<IContractMarkItem> Source, IAssetContainerNodeCreator NodeCreator)
		{
			_ProgressEmitter.UpdateProgress(0);

			// Neither loop in this class is wrapped in a try. An exception thrown out of an item
			// builder's BuildNode, such as one from its _ConfigurePrimitive, ends Parallel.ForEach
			// with an AggregateException that reaches the caller.
			Parallel.ForEach
			(
				source: Source,
				body: delegate(IContractMarkItem Element)
				{
					_BuildContractMarkItemNode(Element, NodeCreator);
				}
			);

			_ProgressEmitter.PushProgressCompleteUpdate();
		}

		private void _BuildContractMarkItemNode(IContractMarkItem Element, IAssetContainerNodeCreator NodeCreator)
		{
			ContractMarkItemAssetContainerBuilder Builder = new ContractMarkItemAssetContainerBuilder();
			// Subscribing before BuildNode lets even the item's first progress update reach this
			// emitter.
			Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
			Builder.BuildNode(Element, NodeCreator);
		}

		#endregion Methods
	}
}
