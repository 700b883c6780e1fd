using Talbetra.Flash.Driver.Motor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Talbetra.Flash.Driver.PressureMotor
{
    public class PressureMotorSetting : MotorSetting
    {
        [JsonProperty(Required = Required.Always)]
        public PressureMotorSettingFw PressSetting { get; set; }

        [JsonProperty(Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public PressureMotorTypes PressMotorType { get; set; }
    }

    public class PressureMotorSettingFw
    {
        /// <summary>
        /// Configurable constant value as Hysterisis range for "Missed Target Position". For 2 uL tip, it is setted to 40 steps.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public byte Hysteresis { get; set; }

        /// <summary>
        /// (Not used) Configurable constant value as number of iterations for the Error Indication for "Missed Target Position".
        /// It is suggested to be between 3-5 times.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public byte IterationToError { get; set; }

        [JsonProperty(Required = Required.Always)]
        public byte[] AdcValues { get; set; }

        /// <summary>
        /// Configurable constant value for Initial Acceleration Value.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float AccelerationSteps { get; set; }

        /// <summary>
        /// Configurable constant value for Dispense Velocity
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float ApproachVelocitySteps { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float ForceAdjustment { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float StepWidth { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float VelocitySteps { get; set; }
    }
}
