using System.IO;
using LanlaZa.IO.Interfaces;
using System.Diagnostics.CodeAnalysis;
using RensazaCommon.Events.Interfaces;
using System.Runtime.CompilerServices;
using LanlaZa.IO;

namespace LanlaZa.IO.Interfaces
{
    /// <summary>
    /// Describes type that provides a method for transferring instances of <typeparamref name="TSource" /> to a <typeparamref name="TSink"/>.
    /// </summary>
    /// <typeparam name="TSink">Target type.</typeparam>
    /// <typeparam name="TSource">Source type.</typeparam>
    public interface IStreamWriter<in TSource, TSink> : IWriter<TSource, TSink>
        where TSink : Stream
    {
        /// <summary>
        /// Gets or sets a value that controls whether the serialized output should be encoded as UTF16 (non-text format!), or binary (less transactionary cost) - provided that <see cref="StreamBufferLength"/> is at least sizeof(<see cref="uint"/>) in size.
        /// </summary>
        bool BinaryEncodingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value which describes how large the work units can be when serializing.
        /// </summary>
        int StreamBufferLength { get; set; }

        /// <summary>
        /// Gets or sets a value that can be used to influence the indentation of the serialized output.
        /// </summary>
        int DesiredIndentationSize { get; set; }

        /// <summary>
        /// Gets or sets a value that controls whether the output should be indented.
        /// </summary>
        bool IndentationEnabled { get; set; }
    }
}
