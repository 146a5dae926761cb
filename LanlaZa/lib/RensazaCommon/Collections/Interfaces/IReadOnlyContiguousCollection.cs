using System.Collections.Generic;

namespace RensazaCommon.Collections.Interfaces
{
    /// <summary>
    /// A read-only collection whose items are stored one after the other and reached by an unsigned index.
    /// </summary>
    public interface IReadOnlyContiguousCollection<T> : IEnumerable<T>
    {
        uint Count { get; }

        T this[uint Index] { get; }
    }
}
