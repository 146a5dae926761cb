using System.Collections.Generic;

namespace RensazaCommon.ObjectModel.Abstacts
{
    /// <summary>
    /// An object told apart from others by its <see cref="ID"/> alone: two of them with the same ID are equal.
    /// </summary>
    /// <typeparam name="TID">The type of the identifier.</typeparam>
    public abstract class ADistinct<TID>
    {
        protected ADistinct(TID ID)
        {
            this.ID = ID;
        }

        public TID ID { get; }

        public override bool Equals(object obj)
            => obj is ADistinct<TID> Other && EqualityComparer<TID>.Default.Equals(ID, Other.ID);

        public override int GetHashCode()
            => EqualityComparer<TID>.Default.GetHashCode(ID);
    }
}
