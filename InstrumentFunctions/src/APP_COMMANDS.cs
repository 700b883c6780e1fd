namespace InstrumentFunctions
{
    /// <summary>
    /// Application commands written to the firmware control SDO (index 8017, sub 1) of a device.
    /// </summary>
    internal enum APP_COMMANDS : byte
    {
        ERASE_PFLASH = 0x03,
    }
}
