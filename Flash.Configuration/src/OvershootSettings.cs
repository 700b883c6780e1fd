/*
 * Holds one overshoot step's ramp rate, temperature, time and their delta thresholds; every
 * property is required, so a step missing any key fails to deserialize.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class OvershootSettings : ConfigJson<OvershootSettings>
    {
        [JsonProperty(Required = Required.Always)] public float OverRampRate { get; set; }

        [JsonProperty(Required = Required.Always)] public float OverTemp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float OverTempDeltaThreshold { get; set; }

        [JsonProperty(Required = Required.Always)] public int OverTime { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int OverTimeDeltaThreshold { get; set; }
    }
}
