using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.DataModel.MechanicalTeaching
{
    /// <summary>
    /// FillingCalibrationSettings contains the settings of the filling calibration process.
    /// </summary>
    public class FillingCalibrationSettings : ConfigJson<FillingCalibrationSettings>
    {
        #region Properties

        /// <summary>
        /// The acceleration.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float Acceleration { get; set; }

        /// <summary>
        /// The destination.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float Destination { get; set; }

        /// <summary>
        /// The motor travel current.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MotorTravelCurrent { get; set; }

        /// <summary>
        /// The offset.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float Offset { get; set; }

        /// <summary>
        /// The velocity.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float Velocity { get; set; }

        #endregion Properties
    }
}
