/*
 * Holds two required integers, RetractTime and WarningTime, which are bound from JSON through the
 * ConfigJson base.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class AutoRetractSettingJson : ConfigJson<AutoRetractSettingJson>
    {
        [JsonProperty(Required = Required.Always)]
        public int RetractTime { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int WarningTime { get; set; }
    }
}
