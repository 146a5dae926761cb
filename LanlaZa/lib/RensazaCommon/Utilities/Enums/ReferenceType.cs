namespace RensazaCommon.Utilities.Enums
{
    /// <summary>
    /// Kinds of reference that an exception message can name.
    /// </summary>
    public enum ReferenceType
    {
        Stream,
    }
}
