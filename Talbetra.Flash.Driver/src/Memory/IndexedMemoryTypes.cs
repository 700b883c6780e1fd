namespace Talbetra.Flash.Driver.Memory
{
    /// <summary>
    ///     Kinds of configuration memory. The settings reader uses the names EEPROM and SIMULATOR,
    ///     the device factory Teldedex and Simulator: both pairs name the same two kinds.
    /// </summary>
    public enum IndexedMemoryTypes
    {
        EEPROM,
        SIMULATOR,
        Teldedex = EEPROM,
        Simulator = SIMULATOR
    }
}
