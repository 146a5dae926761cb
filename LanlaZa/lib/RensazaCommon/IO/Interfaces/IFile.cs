using System;
using System.Collections.Generic;
using RensazaCommon.ObjectModel.Memory.Interfaces;

namespace RensazaCommon.IO.Interfaces
{
    /// <summary>
    /// The extension of a file name.
    /// </summary>
    /// <typeparam name="T">The type of the extension's value.</typeparam>
    public interface IFileExtension<T>
    {
    }

    /// <summary>
    /// A file whose content can be read and sliced.
    /// </summary>
    public interface IReadOnlyFile
    {
        /// <summary>
        /// Gets the name of the file without its extension.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the length of the content in bytes.
        /// </summary>
        ulong Size { get; }

        ReadOnlySpan<byte> Content { get; }

        /// <summary>
        /// Gets the segment of <paramref name="Length"/> bytes that starts at <paramref name="Position"/>.
        /// </summary>
        IFileSegment Slice(int Position, int Length);
    }

    /// <summary>
    /// A file that can be written.
    /// </summary>
    public interface IFile : IDisposable
    {
        /// <summary>
        /// Writes <paramref name="Content"/> at the end of the file.
        /// </summary>
        void Append(ReadOnlySpan<byte> Content);

        /// <summary>
        /// Writes <paramref name="Content"/> at <paramref name="Offset"/>; the gap past the end of the file is filled with zeros.
        /// </summary>
        void Write(ReadOnlySpan<byte> Content, long Offset);
    }

    /// <summary>
    /// A range of a file's content.
    /// </summary>
    public interface IFileSegment : IEnumerable<byte>, ISectionMarker<int>
    {
        ReadOnlySpan<byte> Content { get; }
    }
}
