using Flash.Common.Configuration.Device;

namespace Talbetra.Flash.Driver.Illuminator;

public class IlluminatorSetting : DeviceWithTypeAndIDSettings<IlluminatorTypes>
{
    /// <summary>
    /// Hi-power LED light source; not used by the HMI LEDs.
    /// </summary>
    public LightSourceSetting LightSource { get; set; }
}
