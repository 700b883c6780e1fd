/*
 * Settings for a two-state actuator, extending the motor settings and read from JSON.
 * ActivationPosition, ActivationVelocityFlag and TsMotorType must be present when deserializing. A
 * partial copy keeps only the validated-move data.
 */
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Motor;

namespace Talbetra.Flash.Driver.TwoStateActuator
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class TsActuatorSetting : MotorSetting
    {
        public int HmiPressEventFlag { get; set; }
        
        public int HmiPushEventFlag { get; set; }
        
        /// <summary>
        /// Kept as text, not as a number.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string ActivationPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string ActivationVelocityFlag { get; set; }

        /// <summary>
        /// The simulator reads its activated and deactivated positions from here, so a simulated
        /// actuator needs this set.
        /// </summary>
        public TsActuatorSimulationSetting TsSimulation { get; set; }
        
        /// <summary>
        /// Read and written as the enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(Required = Required.Always)]
        public TwoStateTypes TsMotorType { get; set; }
        public ValidatedMoveSetting ValidatedMoveSetting { get; set; }



        /// <summary>
        /// Returns a new setting whose only populated member is a partial copy of
        /// ValidatedMoveSetting; every other property keeps its default, and ValidatedMoveSetting
        /// must be non-null here.
        /// </summary>
        public TsActuatorSetting CreatePartialInstance()
        {
            return new TsActuatorSetting()
            {
                ValidatedMoveSetting = this.ValidatedMoveSetting.CreatePartialInstance()
            };
        }
    }

}
