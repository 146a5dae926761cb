using RensazaCommon.Utilities.Enums;

namespace RensazaCommon.Utilities.Interfaces
{
    /// <summary>
    /// A message template together with the argument that formats it.
    /// </summary>
    public interface IExceptionMessageParameters
    {
        /// <summary>
        /// Gets the template of the message.
        /// </summary>
        ExceptionMessageTemplate Template { get; }

        /// <summary>
        /// Gets the argument that fills the template.
        /// </summary>
        string Argument { get; }
    }
}
