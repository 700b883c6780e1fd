using Flash.Common.Configuration.Device;

namespace Talbetra.Flash.Driver.Memory
{
    /// <summary>
    ///     Settings of an indexed (EEPROM-like) memory device.
    /// </summary>
    public abstract class IndexedMemorySetting : DeviceWithTypeAndIDSettings<IndexedMemoryTypes>
    {
    }
}
