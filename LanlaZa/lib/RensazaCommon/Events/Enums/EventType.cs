namespace RensazaCommon.Events.Enums
{
    /// <summary>
    /// The kind of a progress or completion event.
    /// </summary>
    public enum EventType
    {
        None,
        Normal,
        Default,
        Success,
        Error,
        Failure,
        Exception,
        Aborted,
    }
}
