namespace Talbetra.Flash.Driver.Illuminator;

/// <summary>
/// Current range of a hi-power LED in amperes and the relative power range mapped onto it.
/// </summary>
public class LedPowerSetting
{
    public double MaxCurrent { get; set; }

    public double MinCurrent { get; set; }

    public double MaxAllowedCurrentDriftForLed { get; set; }

    public double MaxRelativePower { get; set; }

    public double MinRelativePower { get; set; }
}
