namespace Talbetra.Flash.Driver.Memory;

/// <summary>
/// Kind of EEPROM driver. EEPROM and SIMULATOR are the names the settings converter uses for Teldedex and Simulator.
/// </summary>
public enum IndexedMemoryTypes
{
    Teldedex = 0,
    Simulator = 1,
    EEPROM = Teldedex,
    SIMULATOR = Simulator,
}
