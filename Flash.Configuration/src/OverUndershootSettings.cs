/*
 * Holds the overshoot and undershoot step lists; both keys must be present and non-null, though an
 * empty array still passes.
 */
using System.Collections.Generic;
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class OverUndershootSettings : ConfigJson<OverUndershootSettings>
    {
        [JsonProperty(Required = Required.Always)] public List<OvershootSettings> OvershootSteps { get; set; }

        [JsonProperty(Required = Required.Always)]
        public List<UndershootSettings> UndershootSteps { get; set; }
    }
}
