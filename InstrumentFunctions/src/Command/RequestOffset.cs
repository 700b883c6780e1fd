namespace InstrumentFunctions.Command
{
    /// <summary>
    /// Byte offsets inside a request frame [opcode high, opcode low, message counter, payload...].
    /// </summary>
    internal static class RequestOffset
    {
        /// <summary>First payload byte, after opcode and message counter.</summary>
        public const int Start = 3;
    }
}
