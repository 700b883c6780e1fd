/*
 * Holds thermocycler calibration homogeneity and tolerance arrays plus startup and timeout limits;
 * all keys are required, but array lengths are not checked here.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ThermocycleCalibrationSettings : ConfigJson<ThermocycleCalibrationSettings>
    {
        [JsonProperty(Required = Required.Always)] public float[] Homogeneity { get; set; }

        [JsonProperty(Required = Required.Always)] public float[] Tolerance { get; set; }

        [JsonProperty(Required = Required.Always)] public int MaxStartupTime { get; set; }

        [JsonProperty(Required = Required.Always)] public int Timeout { get; set; }
    }
}
