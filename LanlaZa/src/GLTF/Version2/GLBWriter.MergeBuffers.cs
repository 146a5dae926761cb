using RensazaGLTF.Version2.Specification.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanlaZa.GLTF.Version2
{
	internal sealed partial class GLBWriter<TStream>
	{
		private const uint _BufferAlignment = 4u;

		/// <summary>
		/// Readies the source's buffers for the binary chunk, which holds one buffer. Several buffers
		/// are merged into one: the layout is done here, before the JSON chunk is written, so that
		/// buffer views and buffers are already final then; each former buffer starts at a 4-byte
		/// aligned offset of the merged one, and its views are re-pointed by that offset. The bytes
		/// are copied by _BufferMergeTask, which the binary chunk waits for.
		/// </summary>
		private void _MergeBuffers()
		{
			IBuffer[] Buffers = _Source.Buffers?.ToArray() ?? Array.Empty<IBuffer>();

			_IsMultiBufferSource = Buffers.Length > 1;
			_BufferMergeTask	 = null;

			if (_IsMultiBufferSource)
			{
				var BaseOffsets = new Dictionary<IBuffer, uint>();
				uint Length		= 0u;
				foreach (var Buffer in Buffers)
				{
					Length = _AlignBufferOffset(Length);
					BaseOffsets.Add(Buffer, Length);
					Length = checked(Length + Buffer.ByteLength);
				}

				// The merged buffer is padded with zeros to a multiple of 4, as the binary chunk must be.
				byte[] Content = new byte[_AlignBufferOffset(Length)];
				_Source.ReplaceBuffers(Content, Buffer => BaseOffsets[Buffer]);

				_BufferMergeTask = Task.Run(() =>
				{
					foreach (var Buffer in Buffers)
					{
						int Offset	= (int)BaseOffsets[Buffer];
						int End		= Offset + (int)Buffer.ByteLength;
						foreach (byte Byte in Buffer)
						{
							if (Offset == End)
							{
								break;
							}
							Content[Offset++] = Byte;
						}
					}
				});
			}

			_SourceHasBuffer = _Source.Buffers?.FirstOrDefault()?.ByteLength > 0u;
			_UpdateProgress(0.05f);
		}

		private static uint _AlignBufferOffset(uint Offset)
			=> checked((Offset + _BufferAlignment - 1u) / _BufferAlignment * _BufferAlignment);
	}
}
