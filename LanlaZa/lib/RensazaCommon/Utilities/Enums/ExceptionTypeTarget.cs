namespace RensazaCommon.Utilities.Enums
{
    /// <summary>
    /// Names the kind of exception that <see cref="ThrowHelper"/> builds; several kinds are named twice, with and without the "Exception" suffix.
    /// </summary>
    public enum ExceptionTypeTarget
    {
        Argument,
        ArgumentException,
        ArgumentOutOfRange,
        ArgumentOutOfRangeException,
        ByteTranscoder,
        Data,
        ExecutionEngineException,
        InvalidCast,
        InvalidCastException,
        InvalidOperation,
        InvalidOperationException,
        KeyNotFound,
        NotImplemented,
        NotImplementedException,
        NotSupported,
        NotSupportedException,
        Out,
        Write,
    }
}
