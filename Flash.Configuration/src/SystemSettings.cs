/*
 * Holds the auto log-off settings and hand homing interval, and converts to SystemSettingsInfo on
 * an explicit cast.
 */
using Flash.Common.Configuration;
using Flash.Configuration.Config;
using Flash.DataModel.Service;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class SystemSettings : ConfigJson<SystemSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public AutoLogOffSettings AutoLogOffSettings { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double HandHomingTimeIntervalInHours { get; set; }

        /// <summary>
        /// Copies only the auto log-off enabled flag, hours and minutes into a new info object; the
        /// homing interval is not carried over, and a null settings or AutoLogOffSettings throws.
        /// </summary>
        public static explicit operator SystemSettingsInfo(SystemSettings settings)
        {
            return new SystemSettingsInfo
            {
                AutoLogOffSettings = new AutoLogOffSettingsInfo
                {
                    Enabled = settings.AutoLogOffSettings.Enabled,
                    Hours = settings.AutoLogOffSettings.Hours,
                    Minutes = settings.AutoLogOffSettings.Minutes
                }
            };
        }
    }
}
