namespace Talbetra.Flash.Driver.Illuminator;

/// <summary>
/// Fan cooling a hi-power LED: the device that switches it and the seconds it keeps running after the LED is off.
/// </summary>
public class LedFanSetting
{
    public string DeviceId { get; set; }

    public int AutoOffTimeout { get; set; }
}
