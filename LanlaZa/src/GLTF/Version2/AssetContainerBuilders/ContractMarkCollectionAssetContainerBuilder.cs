/*
 * Builds one glTF 2.0 asset container holding a set of contract marks, or adds the marks under an
 * existing node. Each mark is handed to its own ContractMarkAssetContainerBuilder, whose progress
 * events feed this builder's emitter. Build creates the container and a scene named from the
 * collection and processes the marks in parallel directly under that scene. BuildNode first adds a
 * single parent node with a null name, then processes the marks one after another beneath it.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;

using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Extensions.System.Collections.Generic;

using RensazaDocument.Interfaces;

using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Interop.Interfaces;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using LanlaZa.Extensions.RensazaDocument.Interfaces;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
	internal sealed class ContractMarkCollectionAssetContainerBuilder
		: AProgressEmitter<AggregateException>, IAssetContainerBuilder<IEnumerable<IContractMark>>
	{
		#region Fields

		private readonly CollectionAssetContainerBuilderProgressEmitter _ProgressEmitter;

		#endregion Fields

		#region Constructors

		public ContractMarkCollectionAssetContainerBuilder()
			: base()
		{
			_ProgressEmitter = new CollectionAssetContainerBuilderProgressEmitter(
				base.InvokeOnProgressUpdated,
				base.IsOnProgressUpdatedSubscribedTo,
				0.99f);
		}

		#endregion Constructors

		#region Methods

		public IAssetContainer Build(IEnumerable<IContractMark> Source)
		{
			IAssetContainer AssetContainer = null;
			IAssetContainerScene ResultScene = null;

			_ProgressEmitter.UpdateProgress(0);

			try
			{
				// Container and scene creation share one try. A failure in either records the
				// exception and skips every mark, and Build still returns whatever container
				// exists, possibly null.
				AssetContainer = GLTFv2.GetAssetContainer(Source._GetCollectionAssetContainerName<IContractMark>(), null);
				_ProgressEmitter.UpdateProgress(0.001f);

				ResultScene = AssetContainer.WithScene(Source._GetCollectionAssetContainerSceneName<IContractMark>());
				_ProgressEmitter.UpdateProgress(0.002f);
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }

			_ProgressEmitter.UpdateProgress(0.003f);

			if(_ProgressEmitter.Exceptions.IsEmpty)
			{
				Parallel.ForEach
				(
					source: Source,
					body: delegate(IContractMark Element)
					{
						_BuildContractMarkNode(Element, ResultScene);
					}
				);
			}

			_ProgressEmitter.PushProgressCompleteUpdate();

			return AssetContainer;
		}

		public void BuildNode(IEnumerable<IContractMark> Source, IAssetContainerNodeCreator NodeCreator)
		{
			_ProgressEmitter.UpdateProgress(0);

			// Unlike Build, this path has no try, so an exception from WithNode reaches the
			// caller.
			IAssetContainerNode ParentNode = NodeCreator.WithNode(null);
			_ProgressEmitter.UpdateProgress(0.002f);

			Source.ForEach(delegate(IContractMark Element) { _BuildContractMarkNode(Element, ParentNode); });

			_ProgressEmitter.PushProgressCompleteUpdate();
		}

		private void _BuildContractMarkNode(IContractMark Element, IAssetContainerNodeCreator NodeCreator)
		{
			// Each mark gets a fresh builder, so each has its own emitter and exception list and
			// the parallel calls in Build never share one builder.
			ContractMarkAssetContainerBuilder Builder = new ContractMarkAssetContainerBuilder();
			Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
			Builder.BuildNode(Element, NodeCreator);
		}

		#endregion Methods
	}
}
