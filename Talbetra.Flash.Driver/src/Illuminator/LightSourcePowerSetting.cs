namespace Talbetra.Flash.Driver.Illuminator
{
    public class LightSourcePowerSetting
    {
        public double MaxCurrent { get; set; }

        public double MinCurrent { get; set; }

        public double MaxAllowedCurrentDriftForLed { get; set; }

        public double MaxRelativePower { get; set; }

        public double MinRelativePower { get; set; }
    }
}
