namespace Flash.Driver.Memory;

/// <summary>
/// Indexed non-volatile memory holding calibration words.
/// </summary>
public interface IEepromMemory
{
    uint ReadUInt(int index);
}
