/*
 * Holds the thermocycler module's clamper, cycler, plate sensor and hardware statistic settings,
 * and can produce a partial copy of it.
 */
using Flash.Common.Configuration;
using Flash.Configuration.SensorSettings;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.ThermoController;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class TCModuleSettings : ModuleConfigJson<TCModuleSettings>
    {
        /// <summary>
        /// LatchingError and Reason are optional in JSON; the other keys are required.
        /// </summary>
        public int LatchingError { get; set; }
        [JsonProperty(Required = Required.Always)] public int ModuleID { get; set; }
        [JsonProperty(Required = Required.Always)] public LinearArmSetting ClamperSetting { get; set; }

        /// <summary>
        /// The plate sensor goes through SensorSettingJsonConverter rather than default object
        /// reading.
        /// </summary>
        [JsonConverter(typeof(SensorSettingJsonConverter))]
        [JsonProperty(Required = Required.Always)] public SensorSetting PlateSensor { get; set; }

        public string Reason { get; set; }
        [JsonProperty(Required = Required.Always)] public ThermoControllerSetting CyclerSetting { get; set; }
        [JsonProperty(Required = Required.Always)] public ThermocyclerStatistic HardwareStatistic { get; set; }

        /// <summary>
        /// The copy keeps only LatchingError, HardwareStatistic and Reason; ModuleID becomes 0 and
        /// the clamper, sensor and cycler settings are null.
        /// </summary>
        public override TCModuleSettings CreatePartialInstance()
        {
            var settings = new TCModuleSettings
            {
                LatchingError = LatchingError,
                HardwareStatistic = HardwareStatistic,
                Reason = Reason
            };

            return settings;
        }
    }
}
