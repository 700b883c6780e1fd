/*
 * Drawer module settings with per-slot settings keyed by integer slot. CreatePartialInstance
 * builds a reduced instance that keeps only the module's latching error and each slot's latching
 * error.
 */
using Flash.Common.Configuration;
using Talbetra.Flash.Driver.Illuminator;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.TwoStateArm;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class DrawerModuleSettings : ModuleConfigJson<DrawerModuleSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public double ToFThreshold { get; set; }

        [JsonProperty(Required = Required.Always)]
        public IDictionary<int, DrawerSlotSettings> SlotSettings { get; set; }

        public int LatchingError { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ModuleID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public TwoStateArmSetting ArmSetting { get; set; }

        /// <summary>
        /// Requires SlotSettings to be non-null, which Required.Always ensures for deserialized
        /// instances; a null map makes the loop throw.
        /// </summary>
        public override DrawerModuleSettings CreatePartialInstance()
        {
            var slotSettingPartial = new Dictionary<int, DrawerSlotSettings>();
            foreach (var setting in SlotSettings)
            {
                // Each slot keeps its key but gets a fresh DrawerSlotSettings carrying only
                // LatchingError. For slots 1 and 2, the result has two entries whose LED and
                // sensor settings are left unset.
                slotSettingPartial[setting.Key] = new DrawerSlotSettings
                {
                    LatchingError = setting.Value.LatchingError
                };
            }

            // ModuleID, ToFThreshold and ArmSetting are left at their defaults in the partial
            // instance.
            var baseSetting = new DrawerModuleSettings
            {
                SlotSettings = slotSettingPartial,
                LatchingError = this.LatchingError
            };

            return baseSetting;
        }
    }

    public class DrawerSlotSettings
    {
        [JsonProperty(Required = Required.Always)]
        public HmiLEDSetting HmiLed { get; set; }

        public int LatchingError { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(SensorSettings.SensorSettingJsonConverter))]
        public SensorSetting PlateSealingSensor { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(SensorSettings.SensorSettingJsonConverter))]
        public SensorSetting PlateSensor { get; set; }
    }
}
