/*
 * Simulation parameters read from JSON. All are required except SetPointTolerance, which has no
 * attribute and stays 0 when absent.
 */
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Motor.Simulation
{
    public class MotorSimulationSetting
    {
        #region JSON serializable properties

        [JsonProperty(Required = Required.Always)]
        public double LimitTolerance { get; set; }

        public double SetPointTolerance { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int FwId { get; set; }

        // scale of actual time.
        // For example,
        // to simulate to 5 times faster than actual time, set to 5.
        [JsonProperty(Required = Required.Always)]
        public int TimeModifier { get; set; }

        [JsonProperty(Required = Required.Always)]
        public long UpdateInterval { get; set; }

        /// <summary>
        /// Held as a plain string; nothing in this class checks its value.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string MotionProfile { get; set; }

        #endregion JSON serializable properties
    }
}
