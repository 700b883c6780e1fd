using Talbetra.Flash.Driver.PressureMotor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Talbetra.Flash.Driver.Motor
{
    public class EncoderSettingFw
    {
        /// <summary>
        /// Enable/disable encoder feedback control. 1 = Enable, 0 = Disable.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public byte Flag { get; set; }

        /// <summary>
        /// Encoder count-per-minimal step.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float CountPerStep { get; set; }
    }
}
