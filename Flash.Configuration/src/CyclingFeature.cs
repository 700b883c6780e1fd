/*
 * Immutable map of cycler capabilities keyed by string. Json.NET fills it through the marked
 * constructor because the property has no setter.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class CyclingFeature
    {
        [JsonConstructor]
        public CyclingFeature(IDictionary<string, TCCapabilityInfo> cyclerFeatures)
        {
            CyclerFeatures = cyclerFeatures;
        }


        [JsonProperty(Required = Required.Always)]
        public IDictionary<string, TCCapabilityInfo> CyclerFeatures { get; }
    }
}
