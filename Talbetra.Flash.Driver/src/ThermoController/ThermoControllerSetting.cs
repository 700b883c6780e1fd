/*
 * Configured limits for one thermal cycler. Newtonsoft.Json's Required.Always makes
 * deserialization throw when any marked property is missing. TotalDutyMinutes is the one unmarked
 * property, so it may be left out and then stays 0. The simulator copies these values into
 * read-only properties when it is constructed. Its ramp logic checks temperature and ramp rate
 * against them, but it never reads EnableTimeout or RampingTimeoutPercentage.
 */
using Flash.Common.Configuration.Device;
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.ThermoController
{
    /// <summary>
    /// provides thermocontroller settings
    /// </summary>
    public class ThermoControllerSetting : DeviceWithTypeAndIDSettings<ThermoControllerType>
    {
        /// <summary>
        /// provides maximum ramp rate
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MaxRampRate { get; set; }
        /// <summary>
        /// provides maximum temperature
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MaxTemperature { get; set; }
        /// <summary>
        /// provides minimum ambient temperature
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MinAmbientTemperature { get; set; }
        /// <summary>
        /// provides minimum ramp rate
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MinRampRate { get; set; }
        /// <summary>
        /// provides minimum temperature
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MinTemperature { get; set; }

        /// <summary>
        /// provides enable timeout
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public int EnableTimeout { get; set; }
        /// <summary>
        /// provides ramping timeout percentage
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public int RampingTimeoutPercentage { get; set; }
        /// <summary>
        /// Seeds the simulator's CyclerDutyMinutes, so duty counting continues from this total and
        /// not from zero.
        /// </summary>
        public uint TotalDutyMinutes { get; set; }
    }
}
