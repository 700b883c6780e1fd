using Flash.Common.Configuration.Device;

namespace Talbetra.Flash.Driver.Illuminator
{
    /// <summary>
    ///     Settings of a light source (the imager's LEDs, the drawers' HMI LEDs).
    /// </summary>
    public class IlluminatorSetting : DeviceWithTypeAndIDSettings<IlluminatorTypes>
    {
        public LightSourceSetting LightSource { get; set; }
    }
}
