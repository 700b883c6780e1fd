/*
 * Maps HmiLedEvent keys to strings; the map is required in the JSON.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class IluminatorConfigJson : ConfigJson<IluminatorConfigJson>
    {
        [JsonProperty(Required = Required.Always)]
        public IDictionary<HmiLedEvent, string> HmiLedEvents { get; set; }
    }
}
