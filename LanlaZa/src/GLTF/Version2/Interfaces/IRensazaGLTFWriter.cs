using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RensazaDocument.Interfaces;

namespace LanlaZa.GLTF.Version2.Interfaces
{
    /// <summary>
    /// Writes models, contract marks and contract mark items, one or a collection of them, to glTF.
    /// </summary>
    /// <typeparam name="TStream">Destination <see cref="Stream"/> type.</typeparam>
    public interface IRensazaGLTFWriter<TStream> : IGLTFWriter<IReadOnlyDocumentElement, TStream>, IGLTFWriter<IEnumerable<IReadOnlyDocumentElement>, TStream>
        where TStream : Stream
    {
        void Write([NotNull] IModel Source, [NotNull] TStream Destination);

        void Write([NotNull] IContractMark Source, [NotNull] TStream Destination);

        void Write([NotNull] IContractMarkItem Source, [NotNull] TStream Destination);

        void Write([NotNull] IEnumerable<IModel> Source, [NotNull] TStream Destination);

        void Write([NotNull] IEnumerable<IContractMark> Source, [NotNull] TStream Destination);

        void Write([NotNull] IEnumerable<IContractMarkItem> Source, [NotNull] TStream Destination);
    }
}
