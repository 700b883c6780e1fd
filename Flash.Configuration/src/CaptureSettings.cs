/*
 * Camera capture parameters. The numeric and flag members are optional and skipped when they equal
 * their defaults, while RotationFlag falls back to a 90-degree clockwise rotation when it is
 * absent.
 */
using Flash.Common.Configuration;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Flash.Configuration
{
    public class CaptureSettings : ConfigJson<CaptureSettings>
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Binning Binning { get; set; }

        /// <summary>
        /// Ignore means a value of 0 is neither written out nor read in, so 0 and an absent member
        /// give the same result.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double ExposureTime { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double Gain { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double IlluminationPower { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool AlwaysUseLedPowerFromConfigFile { get; set; }

        /// <summary>
        /// Populate makes Json.NET assign RotateClockwise_90Degree when the member is missing from
        /// the JSON.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(RotationFlag.RotateClockwise_90Degree)]
        public RotationFlag RotationFlag { get; set; }
    }
}
