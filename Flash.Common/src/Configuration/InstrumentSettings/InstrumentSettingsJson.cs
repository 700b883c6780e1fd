/*
 * Instrument settings as stored in JSON. Type and SerialNumber must be present or deserialization
 * fails. InstrumentInterface, Version and PlexType fall back to LinuxCanOpen, D and Plex5 when
 * missing, through DefaultValueHandling.Populate. InstrumentInterface, Type and Version are
 * written as names, while PlexType has no string converter and is written as its number, 2 or 5.
 */
using System.ComponentModel;
using Flash.Common.Instrument;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Common.Configuration.InstrumentSettings
{
    public class InstrumentSettingsJson : ConfigJson<InstrumentSettingsJson>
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

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(PlexType.Plex5)]
        public PlexType PlexType { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string SerialNumber { get; set; }
    }
}
