namespace InstrumentFunctions.Command
{
    /// <summary>
    /// Byte offsets inside a response frame [opcode high, opcode low, message counter, result code, data...].
    /// </summary>
    internal static class ResponseOffset
    {
        /// <summary>Result code byte.</summary>
        public const int Result = 3;

        /// <summary>First data byte after the result code.</summary>
        public const int Data = 4;
    }
}
