/*
 * Writes a model, a contract mark, a contract mark item or a collection of one of these to a
 * stream in two stages: it builds an asset container, then hands the container to a GLB writer.
 * Every public Write overload goes through _Write. _Write checks the destination, signals the
 * start, builds through the matching builder, writes and then signals completion. Progress from
 * both stages is put on one scale, with builder events filling 0 to 0.5 and GLB writer events
 * filling 0.5 to 1. Builder exceptions are rewrapped as IOException, so subscribers see a single
 * exception type.
 */
using RensazaCommon.Events.Abstracts;
using RensazaCommon.Utilities.Enums;
using RensazaCommon.Events.Interfaces;
using RensazaCommon.Utilities;
using LanlaZa.GLTF.Version2.AssetContainerBuilders;
using LanlaZa.GLTF.Version2.Enums;
using LanlaZa.GLTF.Version2.Interfaces;
using LanlaZa.IO.Interfaces;
using RensazaDocument.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using RensazaGLTF.Version2.Interop.Interfaces;

namespace LanlaZa.GLTF.Version2
{
    /// <summary>
    /// The six builders and the GLB writer are created once per instance and reused by every Write
    /// call, so their progress handlers stay attached for the instance's lifetime.
    /// </summary>
    internal sealed class RensazaGLTFWriter<TStream> : AProgressEmitter<TStream, IOException>, IRensazaGLTFWriter<TStream> where TStream : Stream
    {
        private readonly ContractMarkAssetContainerBuilder           _CMAssetContainerBuilder;
        private readonly ContractMarkCollectionAssetContainerBuilder _CMCollectionAssetContainerBuilder;

        private readonly ContractMarkItemAssetContainerBuilder           _CMIAssetContainerBuilder;
        private readonly ContractMarkItemCollectionAssetContainerBuilder _CMICollectionAssetContainerBuilder;

        private readonly ModelAssetContainerBuilder           _MAssetContainerBuilder;
        private readonly ModelCollectionAssetContainerBuilder _MCollectionAssetContainerBuilder;

        private readonly GLBWriter<TStream> _GLBWriter;

        /// <summary>
        /// Backing value for MergeBuffers, which shows through only when the container format is
        /// not Binary.
        /// </summary>
        private          bool               _MergeBuffers;


        public RensazaGLTFWriter()
        {
            // Binary is the default, and it is the format under which _WriteAssetContainer hands
            // the container to the GLB writer.
            ContainerFormat      = GLTFContainerFormat.Binary;
            _GLBWriter           = new GLBWriter<TStream>();

            _CMAssetContainerBuilder = new ContractMarkAssetContainerBuilder();
            _CMCollectionAssetContainerBuilder = new ContractMarkCollectionAssetContainerBuilder();
            _CMIAssetContainerBuilder = new ContractMarkItemAssetContainerBuilder();
            _CMICollectionAssetContainerBuilder = new ContractMarkItemCollectionAssetContainerBuilder();
            _MAssetContainerBuilder = new ModelAssetContainerBuilder();
            _MCollectionAssetContainerBuilder = new ModelCollectionAssetContainerBuilder();

            // Subscribing here relays every progress event from the inner writer and builders
            // through this instance's own OnProgressUpdated.
            _GLBWriter.OnProgressUpdated += _OnGLBWriterProgressUpdated;

            _CMAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;
            _CMCollectionAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;
            
            _CMIAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;
            _CMICollectionAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;

            _MAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;
            _MCollectionAssetContainerBuilder.OnProgressUpdated += _OnAssetContainerBuilderProgressUpdated;
        }
        private void _OnAssetContainerBuilderProgressUpdated(object sender, IProgressEventArgs<AggregateException> ev)
        {
            // Halving maps builder progress onto the first half of the scale; for example, 0.7425
            // becomes 0.37125. The original exception is kept as InnerException, and its message
            // is copied.
            base.InvokeOnProgressUpdated(ev.Progress / 2f, ev.Type,
                ev.Exception == null ? null : new IOException(ev.Exception.Message, ev.Exception));
        }
        private void _OnGLBWriterProgressUpdated(object sender, IProgressEventArgs<IOException> ev)
        {
            // Maps GLB writer progress onto the second half of the scale; for example, 0.4 becomes
            // 0.7.
            base.InvokeOnProgressUpdated((ev.Progress / 2f) + 0.5f, ev.Type, ev.Exception);
        }
        private void _WriteAssetContainer(IAssetContainer AssetContainer, TStream Destination)
        {
            // Reports the handoff point between the building half and the writing half of the
            // scale.
            base.InvokeOnProgressUpdated(0.5f);

            if (ContainerFormat == GLTFContainerFormat.Binary)
            {
                _GLBWriter.Write(AssetContainer, Destination);
            }
        }
        private void _Write(Func<IAssetContainer> Delegate, TStream Destination, [CallerMemberName] string MemberName = null)
        {
            // The destination is checked before the builder delegate runs, so a null stream fails
            // before anything is built. Because of CallerMemberName, MemberName names the public
            // Write overload as the source method.
            ThrowHelper.AssertArgumentNotNull(Destination, sourceMethod: MemberName);
            base.InvokeOnProgressUpdated();
            // The delegate postpones building, and the null check on Source, until after the start
            // signal.
            _WriteAssetContainer(Delegate(), Destination);
            // Reached only when building and writing both return without throwing.
            base.InvokeOnProgressComplete(Destination);
        }

        public GLTFContainerFormat ContainerFormat { get; set; }

        public bool BinaryEncodingEnabled { get; set; } = true;

        public int StreamBufferLength { get; set; }

        public int DesiredIndentationSize { get; set; }

        public bool IndentationEnabled { get; set; }

        public bool MergeBuffers
        {
            // Binary output always reads as merged, whatever was set; the stored value matters
            // only for other formats.
            get => ContainerFormat == GLTFContainerFormat.Binary || _MergeBuffers;
            set => _MergeBuffers = value;
        }

        public void Write([NotNull] IModel Source, [NotNull] TStream Destination)
        {
            // Source is checked inside the lambda, so a null source is found only after the
            // destination check and the start signal.
            _Write(() => _MAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }
        public void Write([NotNull] IContractMark Source, [NotNull] TStream Destination)
        {
            _Write(() => _CMAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }
        public void Write([NotNull] IContractMarkItem Source, [NotNull] TStream Destination)
        {
            _Write(() => _CMIAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }

        // Support for collections!
        public void Write([NotNull] IEnumerable<IModel> Source, [NotNull] TStream Destination) 
        {
            // Each collection overload uses its own collection builder rather than calling the
            // single-item builder repeatedly.
            _Write(() => _MCollectionAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }
        public void Write([NotNull] IEnumerable<IContractMark> Source, [NotNull] TStream Destination)
        {
            _Write(() => _CMCollectionAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }
        public void Write([NotNull] IEnumerable<IContractMarkItem> Source, [NotNull] TStream Destination)
        {
            _Write(() => _CMICollectionAssetContainerBuilder.Build(ThrowHelper.AssertArgumentNotNull(Source)), Destination);
        }

        public void Write([NotNull] IReadOnlyDocumentElement Source, [NotNull] TStream Destination)
        {
            // Dispatches on the runtime type. An object implementing several of these interfaces
            // goes to the first match, so IContractMark wins over IContractMarkItem, and both win
            // over IModel. Any other type reaches ThrowHelper with an Argument target and a
            // message naming the unsupported type.
            _Write(() => ThrowHelper.AssertArgumentNotNull(Source) switch
            {
                IContractMark           CM => _CMAssetContainerBuilder.Build(CM),
                IContractMarkItem       CMI => _CMIAssetContainerBuilder.Build(CMI),
                IModel                  M => _MAssetContainerBuilder.Build(M),
                _ => ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.UnknownArgumentType, Source?.GetType())),
            }, Destination);
        }
        public void Write([NotNull] IEnumerable<IReadOnlyDocumentElement> Source, [NotNull] TStream Destination)
        {
            // Matches the runtime type of the whole sequence, not of its elements. A List<IModel>
            // matches through IEnumerable covariance, but a List<IReadOnlyDocumentElement> holding
            // only models does not. Mixed or loosely typed sequences reach the ThrowHelper branch.
            _Write(() => ThrowHelper.AssertArgumentNotNull(Source) switch
            {
                IEnumerable<IContractMark>     CM => _CMCollectionAssetContainerBuilder.Build(CM),
                IEnumerable<IContractMarkItem> CMI => _CMICollectionAssetContainerBuilder.Build(CMI),
                IEnumerable<IModel>            M => _MCollectionAssetContainerBuilder.Build(M),
                _ => ThrowHelper.Throw(ExceptionTypeTarget.Argument, ThrowHelper.GetMessage(ExceptionMessageTemplate.UnknownArgumentType, Source?.GetType())),
            }, Destination);
        }
    }
}
