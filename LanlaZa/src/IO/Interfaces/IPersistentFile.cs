using System;
using RensazaCommon.IO.Interfaces;
using RensazaCommon.Events.Interfaces;

namespace LanlaZa.IO.Interfaces
{
    /// <summary>
    /// Abstraction for providing an additional layer of disposability to an instance of <see cref="IFile"/>, that is a 'physical file', which can be overriden when referencing an external file (e.g. don't delete, because we didn't create the file).
    /// </summary>
    public interface IPersistentFile : IFile, IReadOnlyFile
    {
        /// <summary>
        /// Gets the target Uri of the directory containing the current physical file.
        /// </summary>
        Uri DirectoryPath { get; }

        /// <summary>
        /// Gets the target Uri of the physical file.
        /// </summary>
        Uri FilePath { get; }

        /// <summary>
        /// Gets a value that controls whether the current <see cref="IFile.File"/> exists and that additional operations can be performed on the file represented by this <see cref="IFile"/> instance.
        /// </summary>
        bool Exists { get; }
    }
}
