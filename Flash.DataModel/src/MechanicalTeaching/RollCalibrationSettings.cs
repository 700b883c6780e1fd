/*
 * Roll calibration configuration with an offset and a force, both required, so a file missing
 * either fails to load.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.DataModel.MechanicalTeaching
{
    public class RollCalibrationSettings : ConfigJson<RollCalibrationSettings>
    {
        #region Properties
        [JsonProperty(Required = Required.Always)]
        public double Offset { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Force { get; set; }
        #endregion Properties
    }
}
