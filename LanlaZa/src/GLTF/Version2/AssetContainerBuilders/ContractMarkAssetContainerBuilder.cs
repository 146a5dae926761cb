/*
 * Turns a contract mark into a glTF 2.0 asset container, or into a node subtree under an existing
 * creator. Build makes a container and a scene named from the mark. Both Build and BuildNode then
 * go through _BuildNode, which adds one node for the mark and visits its elements in parallel.
 * Items go to a fresh ContractMarkItemAssetContainerBuilder, nested marks recurse into _BuildNode,
 * and any other element kind yields a not-implemented exception. Failures do not stop the walk:
 * they are gathered in _ProgressEmitter.Exceptions, which all parallel branches share.
 */
using System;
using System.Linq;

using System.Threading.Tasks;

using RensazaCommon.Events;
using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Enums;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

using RensazaDocument.Interfaces;

using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Interop.Interfaces;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using LanlaZa.Extensions.RensazaDocument.Interfaces;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
	internal sealed class ContractMarkAssetContainerBuilder : AProgressEmitter<AggregateException>, IAssetContainerBuilder<IContractMark>
	{
		#region Fields

		private readonly CollectionAssetContainerBuilderProgressEmitter _ProgressEmitter;

		#endregion Fields

		#region Constructors

		public ContractMarkAssetContainerBuilder()
			: base()
		{
			_ProgressEmitter = new CollectionAssetContainerBuilderProgressEmitter(
				base.InvokeOnProgressUpdated,
				base.IsOnProgressUpdatedSubscribedTo,
				0.99f);
		}

		#endregion Constructors

		#region Methods

		public IAssetContainer Build(IContractMark Source)
		{
			// Stays null when GetAssetContainer throws, and Build then returns null; after a later
			// failure the partly built container is still returned.
			IAssetContainer OutputAssetContainer = null;
			IAssetContainerScene ResultScene = null;

			_ProgressEmitter.UpdateProgress(0);

			try
			{
				OutputAssetContainer = GLTFv2.GetAssetContainer(null, Source._GetAssetContainerName());
				ResultScene = OutputAssetContainer.WithScene(Source.Name);
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }

			// Elements are built only when container and scene creation recorded no exception.
			if(_ProgressEmitter.Exceptions.IsEmpty)
			{
				_BuildNode(Source, ResultScene);
			}

			_ProgressEmitter.PushProgressCompleteUpdate();

			return OutputAssetContainer;
		}

		public void BuildNode(IContractMark Source, IAssetContainerNodeCreator NodeCreator)
		{
			_ProgressEmitter.UpdateProgress(0);
			_BuildNode(Source, NodeCreator);
			_ProgressEmitter.PushProgressCompleteUpdate();
		}

		private Exception _HandleNotImplemented<T>(T ContractMarkElement)
			where T: IContractMarkElement
		{
			// When the element is null, this falls back to the static type T, so the message still
			// names a type.
			Type ElementType = ((ContractMarkElement is null) ? null : ContractMarkElement.GetType()) ?? typeof(T);

			return ThrowHelper.GetException(
				paramExceptionType: ExceptionTypeTarget.NotImplemented,
				paramMessage: ThrowHelper.GetMessage(paramTemplate: ExceptionMessageTemplate.NotImplemented, ElementType),
				paramSource: nameof(BuildNode));
		}

		private void _BuildNode(IContractMark Source, IAssetContainerNodeCreator NodeCreator)
		{
			IAssetContainerNode ElementNode;

			try
			{
				// Every element's node, whether an item or a nested mark, is attached beneath this
				// one node named from the mark.
				ElementNode = NodeCreator.WithNode(Source._GetAssetContainerNodeName());
				// Bodies run concurrently and touch only the shared emitter on this instance; an
				// exception escaping the loop is caught below and recorded.
				Parallel.ForEach<IContractMarkElement>
				(
					source: Source,
					body: delegate(IContractMarkElement ContractMarkElement)
					{
						_BuildElementNode(Source, ContractMarkElement, ElementNode);
					}
				);
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }
		}

		private void _BuildElementNode<T>(IContractMark Source, T ContractMarkElement, IAssetContainerNode NodeCreator)
			where T: IContractMarkElement
		{
			Exception ResultException = null;
			Boolean ContractMarkEquivalent = false;

			// Only elements whose ContractMark equals this mark are built, and the rest are
			// skipped without an error. If the comparison throws, the flag stays false and only
			// the exception is recorded.
			try { ContractMarkEquivalent = Source.Equals(ContractMarkElement.ContractMark); }
			catch(Exception TheException) { ResultException = TheException; }

			if(ContractMarkEquivalent)
			{
				// Tries IContractMarkItem first, then IContractMark; an element that is neither is
				// reported as an exception rather than dropped silently.
				ResultException =  (ContractMarkElement as IContractMarkItem) switch
					{
						IContractMarkItem FromItem => _BuildContractMarkItemNode(FromItem, NodeCreator),
						null => (ContractMarkElement as IContractMark) switch
							{
								IContractMark FromMark => _BuildContractMarkNode(FromMark, NodeCreator, Source.Count),
								null => _HandleNotImplemented(ContractMarkElement)
							}
					};
			}

			if(!(ResultException is null))
			{
				_ProgressEmitter.Exceptions.Add(ResultException);
			}
		}

		private Exception _BuildContractMarkNode(IContractMark Element, IAssetContainerNodeCreator NodeCreator, Int32 SourceCount)
		{
			// The inner mark gets its own node under NodeCreator, and its elements are walked the
			// same way. That walk records its failures in the shared emitter, which is why this
			// method returns null.
			_BuildNode(Element, NodeCreator);
			if(Element.Count < 0)
			{
				_ProgressEmitter.OnNodeBuilderProgressUpdated
				(
					sender: this, ev: new ProgressEventArgs<AggregateException>(
						Progress: 1f / SourceCount,
						TheException: null,
						paramEventType: EventType.Default
					)
				);
			}
			return null;
		}

		private Exception _BuildContractMarkItemNode(IContractMarkItem Element, IAssetContainerNodeCreator NodeCreator)
		{
			try
			{
				ContractMarkItemAssetContainerBuilder Builder = new ContractMarkItemAssetContainerBuilder();
				// The child builder's progress events are routed into this emitter. Any exception
				// thrown out of its BuildNode is returned to _BuildElementNode, which records it.
				Builder.OnProgressUpdated += _ProgressEmitter.OnNodeBuilderProgressUpdated;
				Builder.BuildNode(Element, NodeCreator);
			}
			catch(Exception TheException) { return TheException; }
			return null;
		}

		#endregion Methods

	}
}
