/*
 * Imaging configuration that bundles AF settings, default capture settings, a movement full-stop
 * delay in milliseconds and channel settings. All four are required and init-only.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ImagingSettings : ConfigJson<ImagingSettings>
    {
        [JsonProperty(Required = Required.Always)]
        public AFSettings AFSettings { get; init; }

        [JsonProperty(Required = Required.Always)]
        public CaptureSettings CaptureSetting { get; init; }

        [JsonProperty(Required = Required.Always)]
        public int MovementFullStopDelayMs { get; init; }

        [JsonProperty(Required = Required.Always)]
        public OpticalFilterSettings ChannelSetting { get; init; }
    }
}
