/*
 * Hand module settings combining an arm, a gripper and two sensors. CreatePartialInstance keeps
 * only the latching error and a partial instance of the gripper setting.
 */
using Flash.Common.Configuration;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.TwoStateArm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Configuration
{
    public class HandModuleSettings : ModuleConfigJson<HandModuleSettings>
    {
        /// <summary>
        /// StringEnumConverter reads the axis by its enum name and writes it as a name rather than
        /// a number.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ArmAxes HomeClearanceAxis { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int EscapeMaxAttempt { get; set; }

        /// <summary>
        /// Optional; it is 0 when absent from the JSON.
        /// </summary>
        public int LatchingError { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ModuleID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public LinearArmSetting ArmSetting { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(SensorSettings.SensorSettingJsonConverter))]
        public SensorSetting PlateSensor { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(SensorSettings.SensorSettingJsonConverter))]
        public SensorSetting TeachingSensor { get; set; }

        [JsonProperty(Required = Required.Always)]
        public TwoStateArmSetting GripperSetting { get; set; }

        public override HandModuleSettings CreatePartialInstance()
        {
            // Delegates to the gripper's own CreatePartialInstance, so GripperSetting must be
            // non-null. ModuleID, the arm and both sensors stay at their defaults.
            var baseSetting = new HandModuleSettings
            {
                GripperSetting = this.GripperSetting.CreatePartialInstance(),
                LatchingError = this.LatchingError,
            };

            return baseSetting;
        }
    }
}
