/*
 * Imager module settings for the camera, illumination, statistics, EEPROM and filter wheel. Most
 * members are init-only, and CreatePartialInstance keeps just the latching error and the hardware
 * statistic.
 */
using Flash.Common.Configuration;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Illuminator;
using Talbetra.Flash.Driver.Memory;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ImagerModuleSettings : ModuleConfigJson<ImagerModuleSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public CameraSettings CameraSetting { get; init; }

        [JsonProperty(Required = Required.Always)]
        public IlluminatorSetting IlluminationSetting { get; init; }

        [JsonProperty(Required = Required.Always)]
        public ImagerStatistic HardwareStatistic { get; init; }

        /// <summary>
        /// Unlike its neighbours, this member has a regular setter, so it can be replaced after
        /// construction. It is read through the indexed memory converter.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(Memory.IndexedMemorySettingJsonConverter))]
        public EEPROMSetting EEPROMSetting { get; set; }

        /// <summary>
        /// Optional; it is 0 when the JSON omits it.
        /// </summary>
        public int LatchingError { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ModuleID { get; init; }

        [JsonProperty(Required = Required.Always)]
        public LinearArmSetting FilterWheelSetting { get; init; }

        public override ImagerModuleSettings CreatePartialInstance()
        {
            // Init-only properties can be set here because this is an object initializer. Camera,
            // illumination, EEPROM and filter wheel stay at their defaults.
            var baseSetting = new ImagerModuleSettings
            {
                LatchingError = this.LatchingError
            , HardwareStatistic = this.HardwareStatistic
            };

            return baseSetting;
        }
    }
}
