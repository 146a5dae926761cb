using System.IO;
using RensazaCommon.Events.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace LanlaZa.IO.Interfaces
{
    /// <summary>
    /// Describes type that provides a method for transferring instances of <typeparamref name="TSource" /> to a <typeparamref name="TSink"/>.
    /// </summary>
    /// <typeparam name="TSink">Target type.</typeparam>
    /// <typeparam name="TSource">Source type.</typeparam>
    public interface IReader<in TSource, TSink> : IProgressEmitter<TSink, IOException>
    {
        /// <summary>
        /// Reads the specified <paramref name="Source"/>.
        /// </summary>
        /// <param name="Source">Source data to read.</param>
        void Read([NotNull] TSource Source);
    }
}
