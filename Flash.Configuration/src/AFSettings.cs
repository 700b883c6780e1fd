/*
 * Groups the AF configuration into three required parts: capture, search and channel. A JSON
 * document missing any of them, or setting one to null, fails to deserialize.
 */
using Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;
using Newtonsoft.Json;
using Required = Newtonsoft.Json.Required;

namespace Flash.Configuration
{
    public class AFSettings
    {
        [JsonProperty(Required = Required.Always)]
        public AFCaptureSetting AFCapture { get; init; }

        [JsonProperty(Required = Required.Always)]
        public AFSearchSetting AFSearch { get; init; }

        [JsonProperty(Required = Required.Always)]
        public OpticalFilterPair AFChannel { get; init; }
    }
}
