using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Illuminator;

public class LightSourceSetting
{
    [JsonProperty(Required = Required.Always)]
    public LedPowerSetting Power { get; set; }

    public LedFanSetting Fan { get; set; }

    public HiPowerLEDSelfTestSetting SelfTest { get; set; }

    public double SafeOperatingTemperature { get; set; }

    /// <summary>
    /// Seconds without a change after which the LED is dimmed; 0 = never.
    /// </summary>
    public int IdleTimeout { get; set; }

    /// <summary>
    /// Seconds to wait after a temperature warning before the LED is switched on again.
    /// </summary>
    public int TempWarningCooldown { get; set; }
}
