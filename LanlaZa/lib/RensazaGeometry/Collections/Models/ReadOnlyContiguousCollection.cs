using System.Collections;
using System.Collections.Generic;
using RensazaCommon.Collections.Interfaces;

namespace RensazaGeometry.Collections.Models
{
    /// <summary>
    /// A read-only view of an array.
    /// </summary>
    /// <remarks>The array is not copied, so whoever made it must leave it unchanged.</remarks>
    public sealed class ReadOnlyContiguousCollection<T> : IReadOnlyContiguousCollection<T>
    {
        private readonly T[] _Items;

        internal ReadOnlyContiguousCollection(T[] Items)
        {
            _Items = Items;
        }

        public uint Count => (uint)_Items.Length;

        public T this[uint Index] => _Items[Index];

        public IEnumerator<T> GetEnumerator()
            => ((IEnumerable<T>)_Items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
            => _Items.GetEnumerator();
    }
}
