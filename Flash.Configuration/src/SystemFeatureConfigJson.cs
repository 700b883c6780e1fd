/*
 * Holds system feature settings: the cycling and priming rolling features, a maximum task count
 * and two plex types, all required.
 */
using Flash.Common.Configuration;
using Flash.Configuration.Config;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class SystemFeatureConfigJson : ConfigJson<SystemFeatureConfigJson>
    {
        [JsonProperty(Required = Required.Always)]
        public CyclingFeature CyclingFeature { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int MaxTaskCount { get; set; }

        /// <summary>
        /// The JSON keys start with a digit, which a C# name cannot, so explicit names map them to
        /// FivePlex and TwoPlex.
        /// </summary>
        [JsonProperty("5Plex", Required = Required.Always)]
        public PlexVersion.PlexType FivePlex { get; set; }

        [JsonProperty("2Plex", Required = Required.Always)]
        public PlexVersion.PlexType TwoPlex { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PrimingRollingFeature PrimingRollingFeature { get; set; }
    }
}
