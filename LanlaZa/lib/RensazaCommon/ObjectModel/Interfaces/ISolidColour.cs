namespace RensazaCommon.ObjectModel.Interfaces
{
    /// <summary>
    /// An opaque colour of red, green and blue channels.
    /// </summary>
    public interface ISolidColour
    {
        float Red { get; }

        float Green { get; }

        float Blue { get; }

        /// <summary>
        /// Gets the range of the channel values, or <see langword="null"/> when they have none.
        /// </summary>
        IColourChannelScale Scale { get; }
    }

    /// <summary>
    /// A colour with an alpha channel.
    /// </summary>
    public interface IColour : ISolidColour
    {
        float Alpha { get; }
    }

    /// <summary>
    /// The range of a colour's channel values.
    /// </summary>
    public interface IColourChannelScale
    {
        float Max { get; }

        float Min { get; }
    }
}
