/*
 * Reads a per-filter compensation value stored in EEPROM as raw 32-bit float bits and returns it
 * as a double.
 */
using System;
using Flash.DataModel.Profile;
using Flash.Driver.Memory;

namespace Flash.Module.Imager;

public class AfCompensationService
{
    private readonly IEepromMemory _eeProm;

    public AfCompensationService(IEepromMemory eeProm)
    {
        _eeProm = eeProm;
    }
    
    // The requested optical filter shall be not-None.
    public double GetAfCompensation(OpticalFilter filter)
    {
        // Filter value 1 reads EEPROM index 0.
        uint data = _eeProm.ReadUInt((int) filter - 1);
        // Reinterprets the bits rather than converting the integer's numeric value.
        byte[] bytes = BitConverter.GetBytes(data);
        return BitConverter.ToSingle(bytes, 0);
    }
}
