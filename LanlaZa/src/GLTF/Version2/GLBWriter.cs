using RensazaCommon.Events.Abstracts;
using RensazaGLTF.Version2.Interop.Interfaces;
using LanlaZa.Factories;
using LanlaZa.GLTF.Version2.Enums;
using LanlaZa.GLTF.Version2.Interfaces;
using LanlaZa.Transcoders.Interfaces;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace LanlaZa.GLTF.Version2
{
	internal sealed partial class GLBWriter<TStream> : AProgressEmitter<TStream, IOException>, IGLBWriter<IAssetContainer, TStream> where TStream : Stream
	{
		private static readonly IByteTranscoder<UInt32> _UInt32Transcoder	 = Transcoder.Get<UInt32>();
		private static readonly JsonWriterOptions		_JsonWriterOptions = new JsonWriterOptions { Indented = false, SkipValidation = false };
		private readonly object							_ProgressLock	 = new object();
		private const byte								_UInt32ByteLength = 4;
		private float									_Progress;
		private IAssetContainer							_Source;
		private TStream									_Destination;
		private bool									_SourceHasBuffer;
		private bool									_IsMultiBufferSource;
		private Task									_BufferMergeTask;

		/// <summary>
		/// This writer produces only the binary container; setting another format is not supported.
		/// </summary>
		public GLTFContainerFormat ContainerFormat { get => GLTFContainerFormat.Binary; set => throw new NotSupportedException(); }
		/// <summary>
		/// Buffers are always merged into one; disabling merging is not supported.
		/// </summary>
		public bool MergeBuffers { get => true; set => throw new NotSupportedException(); }
		/// <summary>
		/// The output is always binary; setting it is not supported.
		/// </summary>
		public bool BinaryEncodingEnabled { get => true; set => throw new NotSupportedException(); }
		/// <summary>
		/// The binary chunk is copied through a buffer of this many bytes; setting it is not supported.
		/// </summary>
		public int StreamBufferLength { get => 4096; set => throw new NotSupportedException(); }
		/// <summary>
		/// The JSON chunk is never indented; setting it is not supported.
		/// </summary>
		public int DesiredIndentationSize { get => 0; set => throw new NotSupportedException(); }
		/// <summary>
		/// The JSON chunk is never indented; setting it is not supported.
		/// </summary>
		public bool IndentationEnabled { get => false; set => throw new NotSupportedException(); }

		public GLBWriter()
		{
		}
	}
}
