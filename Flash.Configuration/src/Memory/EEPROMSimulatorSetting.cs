/*
 * An EEPROM setting that also carries an array of stored values.
 */
using System;
using Talbetra.Flash.Driver.Memory;

namespace Flash.Configuration.Memory;
public class EEPROMSimulatorSetting : EEPROMSetting
{
    public uint[] StoredValues {get; init;}
}
