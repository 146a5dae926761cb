using System.IO;
using LanlaZa.IO.Interfaces;
using System.Diagnostics.CodeAnalysis;
using RensazaCommon.Events.Interfaces;

namespace LanlaZa.IO.Interfaces
{
    /// <summary>
    /// Describes type that provides a method for transferring instances of <typeparamref name="TSource" /> to a <typeparamref name="TSink"/>.
    /// </summary>
    /// <typeparam name="TSink">Target type.</typeparam>
    /// <typeparam name="TSource">Source type.</typeparam>
    public interface IWriter<in TSource, TSink> : IProgressEmitter<TSink, IOException>
    {
        /// <summary>
        /// Writes the specified <paramref name="Source"/> to the <paramref name="Destination"/>.
        /// </summary>
        /// <param name="Source">Source data to read.</param>
        /// <param name="Destination">Destination where the method writes binary data.</param>
        void Write([NotNull] TSource Source, [NotNull] TSink Destination);
    }
}
