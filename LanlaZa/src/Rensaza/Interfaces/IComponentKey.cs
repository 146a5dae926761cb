namespace LanlaZa.Rensaza.Interfaces
{
    /// <summary>
    /// Describes a mark index in a Rensaza file.
    /// </summary>
    public interface IComponentKey : System.IEquatable<IComponentKey>
    {
        /// <summary>
        /// Display name of the component; may be null, as the nullable-property flags show.
        /// </summary>
        string Name { get; }
    }
}
