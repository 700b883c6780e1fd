namespace Talbetra.Flash.Driver.Illuminator;

public class HiPowerLEDSelfTestSetting
{
    public double Current { get; set; }

    public double CurrentTolerance { get; set; }

    public double ExpectedCurrent { get; set; }

    public int DurationInSeconds { get; set; }

    public double MinExpectedTemperature { get; set; }

    public double MaxExpectedTemperature { get; set; }
}
