/*
 * Holds a set of integer time estimates for imager and drawer steps, read from JSON through
 * Json.NET. Every property is marked Required.Always, so deserialization throws a
 * JsonSerializationException if any of the ten values is absent or null. The units are not defined
 * here.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ImagerEstimations
    {
        [JsonProperty(Required = Required.Always)]
        public int StoreToImager { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int RetrieveFromDrawer { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int AutoFocusTime { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int CaptureSingleImageWithMetadata { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int StoreToDrawer { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int CloseTcToAvoidPlateCollision { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int FirstWellAutoFocusTime { get; set; }
        [JsonProperty(Required = Required.Always)]
        public int WellImagesSaveTime { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int PreCaptureSetup { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int ImagingInit { get; set; }
    }
}
