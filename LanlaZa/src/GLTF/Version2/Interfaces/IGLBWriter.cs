using System.IO;

namespace LanlaZa.GLTF.Version2.Interfaces
{
    /// <summary>
    /// Writes instances of <typeparamref name="TSource"/> as binary glTF (.glb): a JSON chunk and a binary chunk holding one buffer.
    /// </summary>
    /// <typeparam name="TSource">The type of what is written.</typeparam>
    /// <typeparam name="TSink">Destination <see cref="Stream"/> type.</typeparam>
    public interface IGLBWriter<TSource, TSink> : IGLTFWriter<TSource, TSink>
        where TSink : Stream
    {
    }
}
