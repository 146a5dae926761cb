using System.IO;

namespace LanlaZa.IO.Interfaces
{
    /// <summary>
    /// A reader whose source is a <see cref="Stream"/>.
    /// </summary>
    /// <typeparam name="TSource">Readable stream type.</typeparam>
    /// <typeparam name="TSink">Type of the read result.</typeparam>
    public interface IStreamReader<in TSource, TSink> : IReader<TSource, TSink>
        where TSource : Stream
    {
    }
}
