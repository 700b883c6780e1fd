/*
 * Serves reads from the value array in its setting, using the offset directly as an array index
 * without byte swapping.
 */
using Flash.Configuration.Memory;

namespace Flash.Driver.Memory;

internal class EepromSimulator : IEepromMemory
{
    private readonly uint[] _storedValues;

    public EepromSimulator(EEPROMSimulatorSetting setting)
    {
        _storedValues = setting.StoredValues;
    }

    public uint ReadUInt(int offset)
    {
        return _storedValues[offset];
    }
}
