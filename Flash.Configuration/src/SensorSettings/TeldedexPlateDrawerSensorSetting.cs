/*
 * Drawer sensor settings that add a required sensor ID and a detection block, in which only the
 * read count is defined. NumberOfRead is not marked required, so it is 0 when absent.
 */
using System.ComponentModel.DataAnnotations;
using Talbetra.Flash.Driver.Sensor;
using Newtonsoft.Json;

namespace Flash.Configuration.SensorSettings
{
    public class TeldedexPlateDrawerSensorSetting : SensorSetting
    {
        [JsonProperty(Required = Required.Always)]
        public int SensorID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PlateDrawerDetectionSetting DetectionSetting { get; set; }
    }

    public class PlateDrawerDetectionSetting
    {
        public int NumberOfRead { get; set; }
    }
}
