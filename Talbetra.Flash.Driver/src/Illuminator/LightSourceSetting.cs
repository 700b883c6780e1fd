namespace Talbetra.Flash.Driver.Illuminator
{
    public class LightSourceSetting
    {
        public LightSourcePowerSetting Power { get; set; }

        public LightSourceSelfTestSetting SelfTest { get; set; }

        public LightSourceFanSetting Fan { get; set; }

        public double SafeOperatingTemperature { get; set; }

        /// <summary>
        ///     Seconds without use before the light is switched off; 0 keeps it on.
        /// </summary>
        public int IdleTimeout { get; set; }

        public int TempWarningCooldown { get; set; }
    }
}
