/*
 * Describes one imaging filter: its default exposure and gain, its name, and its excitation and
 * emission optical filters, all required.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class ImagingFilterDefinition
    {
        [JsonProperty(Required = Required.Always)]
        public float DefaultImagingExposure { get; set; }

        [JsonProperty(Required = Required.Always)]
        public float DefaultImagingGain { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string FilterName { get; set; }

        /// <summary>
        /// In JSON this is the "excitation" member, and CameraFilter below is "emission".
        /// </summary>
        [JsonProperty(Required = Required.Always, PropertyName = "excitation")]
        public DataModel.Profile.OpticalFilter LedFilter { get; set; }

        [JsonProperty(Required = Required.Always, PropertyName = "emission")]
        public DataModel.Profile.OpticalFilter CameraFilter
        {
            get; set;
        }
    }
}
