/*
 * Settings for the plate sealing sensor: a required sensor ID plus a detection block with a color
 * tolerance, a read count, a reference unsealed-plate color, and lower and upper limits for the
 * clear and RGB channels. Every property down the nested chain is Required.Always, so a missing
 * field at any level fails deserialization.
 */
using System.ComponentModel.DataAnnotations;
using Talbetra.Flash.Driver.Sensor;
using Newtonsoft.Json;

namespace Flash.Configuration.SensorSettings
{
    public class TeldedexPlateSealingSensorSetting : SensorSetting
    {
        [JsonProperty(Required = Required.Always)]
        public int SensorID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PlateSealingDetectionSetting DetectionSetting { get; set; }
    }

    public class PlateSealingDetectionSetting
    {
        [JsonProperty(Required = Required.Always)]
        public double ColorTolerance { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int NumberOfRead { get; set; }

        [JsonProperty(Required = Required.Always)]
        public RgbLevel UnsealedPlateColor { get; set; }

        [JsonProperty(Required = Required.Always)]
        public SealDetectionBoundary Boundary { get; set; }
    }

    /// <summary>
    /// Generic pair of lower and upper limits. Here it is used with ushort, so each limit must fit
    /// 0 to 65535 or reading the JSON fails.
    /// </summary>
    public class Boundary<T>
    {
        [JsonProperty(Required = Required.Always)]
        public T Lower { get; set; }

        [JsonProperty(Required = Required.Always)]
        public T Upper { get; set; }
    }

    public class SealDetectionBoundary
    {
        [JsonProperty(Required = Required.Always)]
        public Boundary<ushort> ClearChannel { get; set; }

        [JsonProperty(Required = Required.Always)]
        public Boundary<ushort> RgbChannel { get; set; }
    }
}
