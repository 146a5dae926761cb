/*
 * Creates or opens file handles on disk, and wraps in-memory bytes as read-only virtual files.
 * Each path overload funnels into the string-path CreateFile or OpenFile. Where a directory, name
 * and optional extension are given, _ConcatExtension and Path.Combine join them first. Creating a
 * file makes any missing directories, deletes an existing file or refuses it, then writes an empty
 * file. Opening a file throws FileNotFoundException when nothing exists at the full path.
 */
using System;
using System.IO;
using System.Text;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;

using RensazaCommon.IO.Interfaces;

using RensazaCommon.Utilities;
using RensazaCommon.Utilities.Enums;

using LanlaZa.Extensions.LanlaZa.IO.Interfaces;
using LanlaZa.IO.Interfaces;

namespace LanlaZa.Factories
{
    public static class FileFactory
    {
        /// <summary>
        /// UTF-8 without a byte order mark, so a newly created file is zero bytes long rather than
        /// holding a three-byte preamble.
        /// </summary>
        private static readonly Encoding _TextEncoding = new UTF8Encoding(false);

        /// <summary>
        /// A blank or whitespace extension leaves the name unchanged, and a leading dot is kept as
        /// given; for example ("a", "txt") and ("a", ".txt") both give "a.txt", while ("a", " ")
        /// gives "a".
        /// </summary>
        private static string _ConcatExtension(string Filename, string Extension)
        {
            return string.IsNullOrWhiteSpace(Extension) ? Filename : (Extension.StartsWith(".", StringComparison.InvariantCultureIgnoreCase) ? Filename + Extension : Filename + "." + Extension);
        }
        public static IPersistentFile CreateFile([NotNull] string FilePath, bool OverwriteExisting = true)
        {
            // Missing parent directories are created first, because the file's watcher needs its
            // directory to exist.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            IPersistentFile Result = new IO.File(new Uri(Path.GetFullPath(FilePath)));
            if (Result.Exists)
            {
                // When overwriting is off, an existing file is reported through ThrowHelper with
                // its full path; otherwise the old file is deleted so it can be recreated empty.
                if (!OverwriteExisting)
                    ThrowHelper.Throw(ExceptionTypeTarget.ExecutionEngineException,
                        ThrowHelper.GetMessage(ExceptionMessageTemplate.FileAlreadyExists, Result.FilePath),
                        nameof(CreateFile));
                else
                    System.IO.File.Delete(FilePath);
            }

            // Writing an empty string leaves the returned handle pointing at a file that exists
            // with no content.
            System.IO.File.WriteAllText(FilePath, string.Empty, _TextEncoding);
            return Result;
        }
        public static IReadOnlyFile CreateFile([NotNull] byte[] Data, string Name = "")
        {
            return new IO.VirtualFile(Data, null, Name);
        }
        public static IReadOnlyFile CreateFile([NotNull] ReadOnlySpan<byte> Data, string Name = "")
        {
            // ToArray copies the span, so the virtual file does not depend on the caller's buffer
            // afterwards.
            return CreateFile(Data.ToArray(), Name);
        }
        public static IPersistentFile CreateFile(
            [NotNull] string DirectoryPath,
            [NotNull] string Filename,
            [NotNull] string Extension,
            bool OverwriteExisting = true)
        {
            return CreateFile(Path.Combine(DirectoryPath, _ConcatExtension(Filename, Extension)), OverwriteExisting);
        }
        public static IPersistentFile CreateFile(
            [NotNull] string DirectoryPath,
            [NotNull] string Filename,
            bool OverwriteExisting = true)
        {
            return CreateFile(DirectoryPath, Filename, "", OverwriteExisting);
        }
        public static IPersistentFile CreateFile(
           [NotNull] Uri FilePath,
           bool OverwriteExisting = true)
        {
            // A null Uri passes null to the string overload, where Path.GetFullPath rejects it.
            return CreateFile(FilePath?.LocalPath, OverwriteExisting);
        }
        public static IPersistentFile OpenFile([NotNull] string FilePath)
        {
            // Checked before the handle is built, because the file's watcher needs its directory
            // to exist.
            Uri FileUri = new Uri(Path.GetFullPath(FilePath));
            if (!System.IO.File.Exists(FileUri.LocalPath))
                throw new FileNotFoundException($"{FileUri}");

            return new IO.File(FileUri);
        }
        public static IPersistentFile OpenFile(
            [NotNull] string DirectoryPath,
            [NotNull] string Filename,
            [NotNull] string Extension)
        {
            // The name and extension are joined here, and the two-argument overload then adds the
            // directory.
            return OpenFile(DirectoryPath, _ConcatExtension(Filename, Extension));
        }
        public static IPersistentFile OpenFile(
            [NotNull] string DirectoryPath,
            [NotNull] string Filename)
        {
            return OpenFile(Path.Combine(DirectoryPath, Filename));
        }
        public static IPersistentFile OpenFile(
            [NotNull] Uri FilePath)
        {
            return OpenFile(FilePath?.LocalPath);
        }
    }
}
