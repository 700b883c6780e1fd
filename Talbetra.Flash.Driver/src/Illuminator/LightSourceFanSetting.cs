namespace Talbetra.Flash.Driver.Illuminator
{
    public class LightSourceFanSetting
    {
        /// <summary>
        ///     Name of the fan's device (an eDevice member).
        /// </summary>
        public string DeviceId { get; set; }

        public int AutoOffTimeout { get; set; }
    }
}
