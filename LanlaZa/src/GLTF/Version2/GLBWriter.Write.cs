/*
 * Serializes an asset container into a GLB stream: a 12-byte file header, a JSON chunk, then one
 * binary chunk, written in that order by Write. The two length fields are unknown until their
 * content is written, so the writer writes them first as placeholders and later seeks back to fill
 * them; the destination must therefore be seekable. The JSON chunk is built from fragments that
 * run on parallel tasks and are appended under a shared lock, so their order in the output varies
 * between runs. Each step adds its share to a progress total guarded by _ProgressLock.
 */
using RensazaCommon.Events.Enums;
using RensazaCommon.Extensions.System;
using RensazaCommon.Extensions.System.Collections.Generic;
using RensazaCommon.Extensions.System.IO;
using RensazaCommon.ObjectModel.Interfaces;
using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;
using RensazaGLTF.Version2.Interop.Interfaces;
using RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Extensions.RensazaGLTF.Version2.Specification.Interfaces;
using LanlaZa.Extensions.System.Text.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace LanlaZa.GLTF.Version2
{
	internal sealed partial class GLBWriter<TStream>
	{
		public void Write([NotNull] IAssetContainer Source, [NotNull] TStream Destination)
		{
			// The source and destination are kept in fields because every step method below reads
			// them instead of taking parameters.
			_Source	  = ThrowHelper.AssertArgumentNotNull(Source, null, nameof(Write));
			_Destination = ThrowHelper.AssertArgumentNotNull(Destination, null, nameof(Write));

			try
			{
				if (!_Destination.CanWrite)
				{
					ThrowHelper.Throw(ExceptionTypeTarget.Write, ThrowHelper.GetMessage(ExceptionMessageTemplate.Write, "ReadOnly Stream"), nameof(Write));
				}

				lock (_ProgressLock) { _Progress = 0f; }	// the writer is reused, so each write starts again
				_UpdateProgress(0);
				// Must run before _WriteBinaryBufferChunk, which waits on _BufferMergeTask when
				// the source has more than one buffer.
				_MergeBuffers();
				_WriteHeader();
				_WriteJsonChunk();
				_WriteBinaryBufferChunk();
				_UpdateHeaderFileLength();
				_Destination.Flush();
				// The steps' shares add up to 1 only once every JSON fragment is written; the rest is reported here.
				_UpdateProgress(1f - _Progress);
				// Only IOException is reported through the failure event; any other exception
				// leaves Write.
				InvokeOnProgressComplete(Destination, EventType.Success, null);
			}
			catch (IOException TheException)
			{
				InvokeOnProgressComplete(Destination, EventType.Failure, TheException);
			}
		}

		/// <summary>
		/// The event gets the running total, read after the lock is released.
		/// </summary>
		private void _UpdateProgress(float Progression)
		{
			lock (_ProgressLock)
			{
				_Progress += Progression;
			}
			InvokeOnProgressUpdated(_Progress);
		}

		/// <summary>
		/// Serializes one object fragment, then writes it without its outer braces so that it can
		/// be spliced into the enclosing object.
		/// </summary>
		private void _WriteJsonBytes(Action<Utf8JsonWriter> ByteGeneratorDelegate, object WriteLock, bool AddTrailingComma = true)
		{
			using (var JsonStream = new MemoryStream())
			{
				using (var JsonWriter = new Utf8JsonWriter(JsonStream, _JsonWriterOptions))
				{
					ByteGeneratorDelegate(JsonWriter);
					JsonWriter.Flush();

					int EnclosingLength = _JsonWriterOptions.Indented ? 3 : 1;

					// An empty object "{}" has length 2, so nothing is written for it and only
					// progress advances.
					if (JsonStream.Length > EnclosingLength + 1)
					{
						int Offset = (int)JsonStream.Seek(0L, SeekOrigin.Begin) + 1;		// skip {
						// For the unindented fragment {"scene":0} (11 bytes), Offset is 1 and
						// Count is 10. That covers "scene":0} and puts the closing brace at index
						// 10, which the comma replaces.
						int Count  = (int)JsonStream.Length - EnclosingLength;
						// GetBuffer exposes the stream's own array, so nothing is copied before
						// the write.
						byte[] JsonBytes = JsonStream.GetBuffer();

						lock (WriteLock)
						{
							if (AddTrailingComma)
							{
								JsonBytes[Count] = 0x2C;				// ,
							}
							_Destination.Write(JsonBytes, Offset, Count);
						}
					}
				}
			}
			_UpdateProgress(0.05f);
		}

		/// <summary>
		/// Yields lazily, skipping views whose ByteLength is zero.
		/// </summary>
		private static IEnumerable<IBufferView> _EnumerateValid(IReadOnlyCollection<IBufferView> Views)
		{
			foreach (var View in Views)
			{
				if (View.ByteLength > 0u)
				{
					yield return View;
				}
			}
		}

		private static IEnumerable<IBuffer> _EnumerateValid(IReadOnlyCollection<IBuffer> Buffers)
		{
			foreach (var Buffer in Buffers)
			{
				if (Buffer.ByteLength > 0u)
				{
					yield return Buffer;
				}
			}
		}

		private void _WriteHeader()
		{
			// Bytes 8 to 11 hold whatever the rented buffer contains until _UpdateHeaderFileLength
			// overwrites them with the total length.
			MicrosoftMemory.RentBuffer<byte>(12ul, Buffer =>
			{
				Span<byte> Header = Buffer;
				_UInt32Transcoder.Transcode(0x46546C67u, Header);			// glTF
				_UInt32Transcoder.Transcode(2u, Header.Slice(_UInt32ByteLength));	// version
				_Destination.Write(Buffer, 0, 12);
			});
			_UpdateProgress(0.03f);
		}

		private void _UpdateHeaderFileLength()
		{
			// Offset 8 is the total-length field of the 12-byte header; the position is restored
			// to the end afterwards.
			_Destination.Seek(8L, SeekOrigin.Begin);
			MicrosoftMemory.RentBuffer<byte>(_UInt32ByteLength, Buffer =>
			{
				Span<byte> Length = Buffer;
				_UInt32Transcoder.Transcode((uint)_Destination.Length, Length);
				_Destination.Write(Buffer, 0, _UInt32ByteLength);
			});
			_Destination.Seek(0L, SeekOrigin.End);
			_UpdateProgress(0.02f);
		}

		private void _WriteJsonChunk()
		{
			// The lock is created fresh for each call and shared only by this call's fragment
			// tasks.
			var WriteLock = new object();

			_WriteJsonChunkHeader();
			_Destination.WriteByte(0x7B);				// {

			// Each fragment is an object whose braces _WriteJsonBytes strips, so the fragments join
			// into the one top-level object in whatever order they finish.
			Task.WaitAll(
				Task.Run(() => _WriteJsonBytes(_Source.Asset.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(JsonWriter =>
				{
					JsonWriter.WriteStartObject();
					JsonWriter.TryWriteProperty("scene", ((IIndexed)_Source.Scene)?.Index);
					JsonWriter.WriteEndObject();
				}, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Scenes.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Nodes.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Meshes.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Materials.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Accessors.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.BufferViews.ToJson, WriteLock)),
				Task.Run(() => _WriteJsonBytes(_Source.Buffers.ToJson, WriteLock))
			);

			// Every fragment ends with a comma, so the last byte written is a comma, and it is
			// overwritten by the closing brace.
			_Destination.Seek(-1L, SeekOrigin.End);
			_Destination.WriteByte(0x7D);				// }
			// The JSON chunk is padded with spaces (0x20) to a multiple of 4 bytes before its
			// length is measured.
			_Destination.AlignToBoundary(4u, 0x20);
			_UpdateJsonChunkHeader();
		}

		private void _WriteJsonChunkHeader()
		{
			MicrosoftMemory.RentBuffer<byte>(8ul, Buffer =>
			{
				Span<byte> Header = Buffer;
				_UInt32Transcoder.Transcode(0u, Header);
				_UInt32Transcoder.Transcode(0x4E4F534Au, Header.Slice(_UInt32ByteLength));	// JSON
				_Destination.Write(Buffer, 0, 8);
			});
			_UpdateProgress(0.03f);
		}

		private void _UpdateJsonChunkHeader()
		{
			_Destination.Seek(12L, SeekOrigin.Begin);
			MicrosoftMemory.RentBuffer<byte>(_UInt32ByteLength, Buffer =>
			{
				Span<byte> Length = Buffer;
				// 20 is the 12-byte file header plus the 8-byte chunk header. A stream of 1044
				// bytes gives a chunk length of 1024; this runs before the binary chunk exists, so
				// Length ends at the JSON padding.
				uint HeadersLength = 20u;
				_Destination.Length.CheckRangeThrow<long>(HeadersLength, UInt32.MaxValue, nameof(Write));
				_UInt32Transcoder.Transcode((uint)_Destination.Length - HeadersLength, Length);
				_Destination.Write(Buffer, 0, _UInt32ByteLength);
			});
			_Destination.Seek(0L, SeekOrigin.End);
			_UpdateProgress(0.02f);
		}

		private void _WriteBinaryBufferChunk()
		{
			if (_IsMultiBufferSource)
			{
				_BufferMergeTask.Wait();
			}
			_UpdateProgress(0.1f);

			if (_SourceHasBuffer)
			{
				// Only the first buffer is written, so any other buffers must already have been
				// merged into it.
				var SourceBuffer = _Source.Buffers.First();
				// The length is rounded up to a multiple of 4: a 10-byte buffer gives (13) & ~3 =
				// 12.
				_WriteBinaryBufferChunkHeader((SourceBuffer.ByteLength + 3u) & ~3u);

				var BufferedDestination = new BufferedStream(_Destination);
				SourceBuffer.ForEach<byte>(BufferedDestination.WriteByte);
				// The BufferedStream is flushed but not disposed, because disposing it would also
				// close _Destination.
				BufferedDestination.Flush();
				// The chunk is padded with zeros to a 4-byte boundary, as its length above says.
				_Destination.AlignToBoundary(_BufferAlignment, 0x00);
			}
			_UpdateProgress(0.25f);
		}

		private void _WriteBinaryBufferChunkHeader(uint BufferSize)
		{
			MicrosoftMemory.RentBuffer<byte>(8ul, Buffer =>
			{
				Span<byte> Header = Buffer;
				// The chunk length comes first and the chunk type follows it at offset 4.
				_UInt32Transcoder.Transcode(BufferSize, Header);
				_UInt32Transcoder.Transcode(0x004E4942u, Header.Slice(_UInt32ByteLength));	// BIN
				_Destination.Write(Buffer, 0, 8);
			});
			_UpdateProgress(0.05f);
		}
	}
}
