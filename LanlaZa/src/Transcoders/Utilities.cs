namespace LanlaZa.Transcoders
{
    /// <summary>
    /// The helpers that the transcoders import statically.
    /// </summary>
    internal static class Utilities
    {
        /// <inheritdoc cref="global::LanlaZa.Utilities.TrackTranscodeBytes{T}((T, ulong), ulong)"/>
        public static (T, ulong) TrackTranscodeBytes<T>((T, ulong) TranscodeResult, ulong BytesRead) => global::LanlaZa.Utilities.TrackTranscodeBytes(TranscodeResult, BytesRead);
    }
}
