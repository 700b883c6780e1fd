namespace Talbetra.Flash.Driver.Illuminator
{
    public class LightSourceSelfTestSetting
    {
        public double Current { get; set; }

        public int DurationInSeconds { get; set; }

        public double MinExpectedTemperature { get; set; }

        public double MaxExpectedTemperature { get; set; }

        public double ExpectedCurrent { get; set; }

        public double CurrentTolerance { get; set; }
    }
}
