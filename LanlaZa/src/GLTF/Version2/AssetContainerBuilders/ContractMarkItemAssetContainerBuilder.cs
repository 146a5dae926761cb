/*
 * Writes one contract-mark item into a glTF 2.0 container as a node holding at most one mesh with
 * a single primitive. Build makes a container and a scene named from the item. Both Build and
 * BuildNode then reach _BuildNode, which adds the node and, when the item's mesh has entries,
 * creates the mesh and primitive for _ConfigurePrimitive. That step sets material, indices,
 * positions and, when complete, normals, using the nested SpatialTuplesProxy to present vertex
 * coordinates as XYZ tuples. Errors before _ConfigurePrimitive are gathered in
 * _ProgressEmitter.Exceptions and halt later steps, while errors inside it propagate to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using RensazaCommon.Collections.Interfaces;
using RensazaCommon.Events.Abstracts;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

using RensazaDocument.Interfaces;
using LanlaZa.Extensions.RensazaDocument.Interfaces;

using RensazaGeometry.Interfaces;

using RensazaGLTF.Version2.Factories;
using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Specification.Interfaces;

using LanlaZa.GLTF.Version2.AssetContainerBuilders.Interfaces;
using LanlaZa.Transcoders.RensazaGeometry.Enums;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
	internal sealed class ContractMarkItemAssetContainerBuilder
		: AProgressEmitter<AggregateException>, IAssetContainerBuilder<IContractMarkItem>
	{
		#region Classes

		/// <summary>
		/// Lazy read-only view over the distinct vertices that yields either their positions or
		/// their normals, chosen by Target, skipping vertices where that coordinate is null.
		/// </summary>
		private sealed class SpatialTuplesProxy : IReadOnlyCollection<(Single X, Single Y, Single Z)>
		{
			#region Fields

			private readonly IReadOnlyContiguousCollection<IReadOnlyVertex<IReadOnlyCoordinate3D?>> _Source;
			private readonly VertexNullableProperties _Target;

			#endregion Fields

			#region Properties

			/// <summary>
			/// Computed once in the constructor, whereas GetEnumerator reads the source afresh on
			/// every pass.
			/// </summary>
			public Int32 Count { get; }

			#endregion Properties

			#region Constructors

			public SpatialTuplesProxy(
				IReadOnlyContiguousCollection<IReadOnlyVertex<IReadOnlyCoordinate3D?>> Source,
				VertexNullableProperties Target)
			{
				_Source = Source;
				_Target = Target;

				// Count and enumeration both take only the vertices whose chosen property is
				// non-null; a null source gives 0.
				Count = _Target switch
				{
					VertexNullableProperties.Position => _Source?.Count(x => (x.Position != null)) ?? 0,
					VertexNullableProperties.Normal => _Source?.Count(x => (x.Normal != null)) ?? 0,
					_ => 0
				};
			}

			#endregion Constructors

			#region Methods

			public IEnumerator<(Single X, Single Y, Single Z)> GetEnumerator()
			{
				// Any Target other than Position or Normal yields nothing, which matches the Count
				// of 0 set for it.
				switch(_Target)
				{
					case VertexNullableProperties.Position:
						foreach(IReadOnlyVertex<IReadOnlyCoordinate3D?> Vertex in _Source)
						{
							IReadOnlyCoordinate3D Coordinate = Vertex.Position;
							if(Coordinate is null) continue;
							yield return (Coordinate.X, Coordinate.Y, Coordinate.Z);
						}
						break;
					case VertexNullableProperties.Normal:
						foreach(IReadOnlyVertex<IReadOnlyCoordinate3D?> Vertex in _Source)
						{
							IReadOnlyCoordinate3D Coordinate = Vertex.Normal;
							if(Coordinate is null) continue;
							yield return (Coordinate.X, Coordinate.Y, Coordinate.Z);
						}
						break;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
			#endregion Methods

		}

		#endregion Classes

		#region Fields

		private readonly AssetContainerBuilderProgressEmitter _ProgressEmitter;

		#endregion Fields

		#region Constructors

		public ContractMarkItemAssetContainerBuilder()
			: base()
		{
			_ProgressEmitter = new AssetContainerBuilderProgressEmitter(
				ProgressUpdatedDelegate: base.InvokeOnProgressUpdated,
				ShouldExecute: base.IsOnProgressUpdatedSubscribedTo);
		}

		#endregion Constructors

		#region Methods

		private void _BuildNode(IContractMarkItem Source, IAssetContainerNodeCreator NodeCreator)
		{
			IAssetContainerNode ElementNode = null;
			IAssetContainerMesh ElementMesh = null;

			Boolean ElementHasMesh = false;

			try
			{
				ElementNode = NodeCreator.WithNode(Source._GetAssetContainerNodeName());
				// True only for a mesh with at least one entry, so an empty mesh leaves a bare
				// node. A missing Geometry or Mesh ends in an exception that the catch records.
				ElementHasMesh = ThrowHelper.AssertArgumentNotNull(Source.Geometry?.Mesh)!.Count != 0;
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }

			// The step values 0.020, 0.010 and 0.010 here, plus 0.450 and 0.500 in
			// _ConfigurePrimitive, add up to 0.99.
			_ProgressEmitter.UpdateProgress(0.020f);

			if(_ProgressEmitter.Exceptions.IsEmpty & ElementHasMesh)
			{
				IAssetContainerPrimitive ElementPrimitive = null;

				// If WithMesh fails, ElementMesh stays null, so WithPrimitive throws too and a
				// second exception is recorded; either way _ConfigurePrimitive is skipped.
				try { ElementMesh = ElementNode.WithMesh(paramName: ElementNode.Name); }
				catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }
				_ProgressEmitter.UpdateProgress(0.010f);

				try { ElementPrimitive = ElementMesh.WithPrimitive(); }
				catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }
				_ProgressEmitter.UpdateProgress(0.010f);

				if(_ProgressEmitter.Exceptions.IsEmpty) { _ConfigurePrimitive(Source, ElementPrimitive); }
			}
		}

		private void _ConfigurePrimitive(IContractMarkItem Source, IAssetContainerPrimitive ElementPrimitive)
		{
			// Only the material is optional. Nothing in this method is caught, so a failure here
			// escapes from BuildNode or Build.
			if(!(Source.Geometry.Material is null))
			{
				ElementPrimitive.WithMaterial(Source.Geometry.Material);
			}

			ElementPrimitive.WithIndices(Source.Geometry.Mesh.Indices);
			_ProgressEmitter.UpdateProgress(0.450f);

			ElementPrimitive.WithVertices(new SpatialTuplesProxy(Source.Geometry.Mesh.DistinctVertices, VertexNullableProperties.Position));

			// Normals are written only when every vertex has one, so each position keeps its normal.
			SpatialTuplesProxy Normals = new SpatialTuplesProxy(Source.Geometry.Mesh.DistinctVertices, VertexNullableProperties.Normal);
			// For example, 4 distinct vertices with only 3 normals give Normals.Count 3, so no
			// normals are written; with 4 of 4 they are.
			if(Normals.Count == Source.Geometry.Mesh.DistinctVertices.Count) { ElementPrimitive.WithNormals(Normals); }
			_ProgressEmitter.UpdateProgress(0.500f);
		}

		public IAssetContainer Build(IContractMarkItem Source)
		{
			IAssetContainer AssetContainer = null;
			IAssetContainerScene SingleScene = null;

			_ProgressEmitter.UpdateProgress(0);

			try
			{
				// A throw here leaves AssetContainer null, which Build then returns; after a later
				// failure the partly built container is still returned.
				AssetContainer = GLTFv2.GetAssetContainer(null, Source._GetAssetContainerName());
				SingleScene = AssetContainer.WithScene(Source.Name);
			}
			catch(Exception TheException) { _ProgressEmitter.Exceptions.Add(TheException); }

			if(_ProgressEmitter.Exceptions.IsEmpty)
			{
				_BuildNode(Source, SingleScene);
			}

			_ProgressEmitter.PushProgressCompleteUpdate();

			return AssetContainer;
		}

		public void BuildNode(IContractMarkItem Source, IAssetContainerNodeCreator NodeCreator)
		{
			_ProgressEmitter.UpdateProgress(0);
			_BuildNode(Source, NodeCreator);
			_ProgressEmitter.PushProgressCompleteUpdate();
		}

		#endregion Methods
	}
}
