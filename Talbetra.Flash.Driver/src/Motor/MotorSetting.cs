/*
 * Top-level motor configuration, deserialized with Json.NET: movement, firmware, position mapping,
 * simulation and imaging travel settings. Required.Always members must be present and non-null.
 * Simulation has no attribute and ImagingTravelLimit is Required.Default, so both may be absent
 * and then stay null.
 */
using Flash.Common.Configuration.Device;
using Flash.Utils.Serialization.Json;

using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.Motor.Simulation;

using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor
{
#nullable disable
    public class MotorSetting : DeviceWithTypeAndIDSettings<MotorTypes>
    {
        private readonly JsonNetSerializer _jsonSerializer = new JsonNetSerializer();

        #region JSON serializable properties

        [JsonProperty(Required = Required.Always)]
        public bool EnableExternalPower { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double CooldownDuration { get; set; }

        [JsonProperty(Required = Required.Always)]
        public MotorMoveSetting Movement { get; set; }

        [JsonProperty(Required = Required.Always)]
        public MotorSettingFw Firmware { get; set; }

        public MotorSimulationSetting Simulation { get; set; }

        [JsonProperty(Required = Required.Always)]
        public MotorUnitMapperSetting PositionMapper { get; set; }

        [JsonProperty(Required = Required.Default)]// so old configuration fit into this new class
        public ImagingTravelLimit ImagingTravelLimit { get; set; }

        #endregion JSON serializable properties

        /// <summary>
        /// Copies by serializing with the default-including handling and deserializing with
        /// JsonConvert's default settings. Only members Json.NET writes are carried over, and the
        /// private serializer field is rebuilt by its initializer.
        /// </summary>
        public MotorSetting DeepCopy()
        {
            var json = ToJson();
            var settingCopy = JsonConvert.DeserializeObject<MotorSetting>(json);

            return settingCopy;
        }

        public string ToJson(DefaultValueHandling handling = DefaultValueHandling.Include)
        {
            var json = _jsonSerializer.Serialize(this, handling);
            return json;
        }
    }
#nullable restore
}
