namespace InstrumentFunctions
{
    /// <summary>
    /// Range of the message counter sent in byte 2 of every request.
    /// </summary>
    internal enum EMessageCounterRange : byte
    {
        eFirst = 0x00,
        eLast = 0xFF,
    }
}
