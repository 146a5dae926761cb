namespace RensazaCommon.ObjectModel.Memory.Interfaces
{
    /// <summary>
    /// Marks a section of memory by its position and length.
    /// </summary>
    /// <typeparam name="MagnitudeType">The integral type of the position and length.</typeparam>
    public interface ISectionMarker<MagnitudeType>
    {
        /// <summary>
        /// Gets the position where the section starts.
        /// </summary>
        MagnitudeType Position { get; }

        /// <summary>
        /// Gets the length of the section.
        /// </summary>
        MagnitudeType Length { get; }
    }
}
