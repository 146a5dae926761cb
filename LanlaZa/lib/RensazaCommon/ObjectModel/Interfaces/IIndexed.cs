namespace RensazaCommon.ObjectModel.Interfaces
{
    /// <summary>
    /// An item that knows its position in the array that holds it.
    /// </summary>
    public interface IIndexed
    {
        /// <summary>
        /// Gets the position of the item in its array.
        /// </summary>
        int Index { get; }
    }
}
