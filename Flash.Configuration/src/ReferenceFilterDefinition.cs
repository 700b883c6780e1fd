/*
 * Describes one named reference filter with its LED and camera filters and imaging exposure and
 * gain, all required.
 */
using Flash.DataModel.Profile;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ReferenceFilterDefinition
    {
        [JsonProperty(Required = Required.Always)]
        public string FilterName { get; set; }

        /// <summary>
        /// The JSON key is excitation here and emission below, not the C# property name.
        /// </summary>
        [JsonProperty("excitation", Required = Required.Always)]
        public OpticalFilter LedFilter { get; set; }

        [JsonProperty("emission", Required = Required.Always)]
        public OpticalFilter CameraFilter { get; set; }

        [JsonProperty("imagingExposure", Required = Required.Always)]
        public float Exposure { get; set; }

        [JsonProperty("imagingGain", Required = Required.Always)]
        public float Gain { get; set; }
    }
}
