/*
 * Older layout of the instrument settings JSON. It matches the current layout except for PlexType,
 * which is nullable, optional and has no default value. A file without a PlexType key therefore
 * deserializes with PlexType null rather than Plex5, and InstrumentInterface and Version still
 * fall back to LinuxCanOpen and D.
 */
using System.ComponentModel;
using Flash.Common.Instrument;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Common.Configuration.InstrumentSettings
{
    public class InstrumentSettingsV0Json : ConfigJson<InstrumentSettingsV0Json>
    {
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(InstrumentInterfaceType.LinuxCanOpen)]
        public InstrumentInterfaceType InstrumentInterface { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(Required = Required.Always)]
        public InstrumentType Type { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(InstrumentVersion.D)]
        public InstrumentVersion Version { get; set; }

        /// <summary>
        /// With no Populate and no DefaultValue, an absent key leaves this null, so callers can
        /// tell a missing value from an explicit Plex5.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public PlexType? PlexType { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string SerialNumber { get; set; }
    }
}
