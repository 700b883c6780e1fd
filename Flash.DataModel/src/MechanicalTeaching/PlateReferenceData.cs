/*
 * Plate reference dimensions loaded as configuration JSON: edge-to-middle and sensor-to-middle
 * distances, thickness and width. Each is Required.Always, so a file missing one fails to load.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.DataModel.MechanicalTeaching
{
    public class PlateReferenceData : ConfigJson<PlateReferenceData>
    {
        #region Properties

        [JsonProperty(Required = Required.Always)]
        public double EdgeToMiddle { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double SensorToMiddle { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Thickness { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Width { get; set; }

        #endregion Properties
    }
}
