using System;
using System.Collections.Generic;
using RensazaCommon.Utilities;
using RensazaGLTF.Enums;
using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Specification.Enums;
using RensazaGLTF.Version2.Specification.Interfaces;
using RensazaGLTF.Version2.Specification.Models;

namespace RensazaGLTF.Version2.Interop.Models
{
    /// <inheritdoc cref="IAssetContainer"/>
    /// <remarks>One lock guards every array of the container, so that an item's index is taken and the item added at once; data is added to one buffer, each range at a 4-byte aligned offset.</remarks>
    public sealed class AssetContainer : IAssetContainer
    {
        private const uint _Alignment = 4u;

        internal readonly object _Lock = new object();
        private readonly List<IAssetContainerScene> _Scenes = new List<IAssetContainerScene>();
        private readonly List<IAssetContainerNode> _Nodes = new List<IAssetContainerNode>();
        private readonly List<IAssetContainerMesh> _Meshes = new List<IAssetContainerMesh>();
        private readonly List<IAssetContainerMaterial> _Materials = new List<IAssetContainerMaterial>();
        private readonly List<IAccessor> _Accessors = new List<IAccessor>();
        private readonly List<AssetContainerBufferView> _BufferViews = new List<AssetContainerBufferView>();
        private readonly List<AssetContainerBuffer> _Buffers = new List<AssetContainerBuffer>();

        internal AssetContainer(string Generator)
        {
            Asset = new Asset(null, Generator, GLTFVersion.Version2);
        }

        public IAsset Asset { get; }

        public IAssetContainerScene Scene
        {
            get
            {
                lock (_Lock)
                {
                    return _Scenes.Count > 0 ? _Scenes[0] : null;
                }
            }
        }

        public IReadOnlyCollection<IAssetContainerScene> Scenes => _Snapshot(_Scenes);

        public IReadOnlyCollection<IAssetContainerNode> Nodes => _Snapshot(_Nodes);

        public IReadOnlyCollection<IAssetContainerMesh> Meshes => _Snapshot(_Meshes);

        public IReadOnlyCollection<IAssetContainerMaterial> Materials => _Snapshot(_Materials);

        public IReadOnlyCollection<IAccessor> Accessors => _Snapshot(_Accessors);

        public IReadOnlyCollection<IBufferView> BufferViews => _Snapshot(_BufferViews);

        public IReadOnlyCollection<IBuffer> Buffers => _Snapshot(_Buffers);

        public IAssetContainerScene WithScene(string Name)
        {
            lock (_Lock)
            {
                var Scene = new AssetContainerScene(this, _Scenes.Count, Name);
                _Scenes.Add(Scene);
                return Scene;
            }
        }

        public IBuffer ReplaceBuffers(byte[] Content, Func<IBuffer, uint> GetBaseOffset)
        {
            ThrowHelper.AssertArgumentNotNull(Content, null, nameof(Content));
            ThrowHelper.AssertArgumentNotNull(GetBaseOffset, null, nameof(GetBaseOffset));

            lock (_Lock)
            {
                var Buffer = new AssetContainerBuffer(0, Content);
                foreach (var BufferView in _BufferViews)
                {
                    BufferView._MoveTo(Buffer, checked(GetBaseOffset(BufferView.Buffer) + BufferView.ByteOffset));
                }

                _Buffers.Clear();
                _Buffers.Add(Buffer);
                return Buffer;
            }
        }

        private T[] _Snapshot<T>(List<T> Items)
        {
            lock (_Lock)
            {
                return Items.ToArray();
            }
        }

        /// <summary>
        /// Creates a node named <paramref name="Name"/>, adds it to the nodes with the next index and to <paramref name="Siblings"/>, all at once.
        /// </summary>
        internal IAssetContainerNode _AddNode(string Name, List<IAssetContainerNode> Siblings)
        {
            lock (_Lock)
            {
                var Node = new AssetContainerNode(this, _Nodes.Count, Name);
                _Nodes.Add(Node);
                Siblings.Add(Node);
                return Node;
            }
        }

        /// <summary>
        /// Creates a mesh named <paramref name="Name"/> and adds it with the next index.
        /// </summary>
        internal IAssetContainerMesh _AddMesh(string Name)
        {
            lock (_Lock)
            {
                var Mesh = new AssetContainerMesh(this, _Meshes.Count, Name);
                _Meshes.Add(Mesh);
                return Mesh;
            }
        }

        /// <summary>
        /// Adds <paramref name="Material"/> to the container with the next index.
        /// </summary>
        internal IAssetContainerMaterial _AddMaterial(IMaterial Material)
        {
            lock (_Lock)
            {
                var Result = new AssetContainerMaterial(_Materials.Count, Material);
                _Materials.Add(Result);
                return Result;
            }
        }

        /// <summary>
        /// Stores <paramref name="Data"/> in the buffer at the next 4-byte aligned offset, with a buffer view over it and an accessor of <paramref name="Count"/> elements, and returns the accessor.
        /// </summary>
        internal IAccessor _AddData(ReadOnlySpan<byte> Data, BufferViewTarget Target, ComponentType ComponentType, AccessorType Type, uint Count, float[] Min, float[] Max)
        {
            lock (_Lock)
            {
                if (_Buffers.Count == 0)
                {
                    _Buffers.Add(new AssetContainerBuffer(0, Array.Empty<byte>()));
                }

                var Buffer = _Buffers[0];
                uint ByteOffset = Buffer._Append(Data, _Alignment);
                var BufferView = new AssetContainerBufferView(_BufferViews.Count, Buffer, ByteOffset, (uint)Data.Length, Target);
                _BufferViews.Add(BufferView);
                var Accessor = new AssetContainerAccessor(_Accessors.Count, BufferView, ComponentType, Count, Type, Min, Max);
                _Accessors.Add(Accessor);
                return Accessor;
            }
        }
    }
}
