/*
 * Holds one required integer, MinimumStorage, which the JSON must supply.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class SystemRequirementSettings
    {
        [JsonProperty(Required = Required.Always)]
        public int MinimumStorage { get; set; }

    }
}
