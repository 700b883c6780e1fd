/*
 * Firmware-level motor parameters read from JSON. All are required; Encoder, marked AllowNull,
 * must appear but may be null.
 */
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor
{
#nullable disable
    public class MotorSettingFw
    {
        #region JSON serializable properties

        [JsonProperty(Required = Required.Always)]
        public byte MicroStepPerStep { get; set; }

        [JsonProperty(Required = Required.Always)]
        public byte MotorFlags { get; set; }

        [JsonProperty(Required = Required.AllowNull)]
        public EncoderSettingFw Encoder { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float HoldCurrent { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float HomingCurrent { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float TravelCurrent { get; set; }

        [JsonProperty(Required = Required.Always)]
        public short HomeOffset { get; set; }

        /// <summary>
        /// FlashMotor converts LowerLimitStep and UpperLimitStep through its mapper to report
        /// MinPosition and MaxPosition; as short values both range from -32768 to 32767.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public short LowerLimitStep { get; set; }

        [JsonProperty(Required = Required.Always)]
        public short UpperLimitStep { get; set; }

        [JsonProperty(Required = Required.Always)]
        public StallGuardSettingFw StallGuard { get; set; }

        #endregion JSON serializable properties
    }
#nullable restore
}
