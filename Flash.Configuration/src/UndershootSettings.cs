/*
 * Undershoot limits loaded as JSON configuration: a ramp rate, a temperature and a time, with a
 * delta threshold for each of the latter two. All five values are required, so a missing one fails
 * deserialization.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class UndershootSettings : ConfigJson<UndershootSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public float UnderRampRate { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float UnderTemp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float UnderTempDeltaThreshold { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int UnderTime { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int UnderTimeDeltaThreshold { get; set; }
    }
}
