/*
 * Target positions for the simulated actuator, each a number or the word HOME.
 */
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.TwoStateActuator
{
    public class TsActuatorSimulationSetting
    {
        [JsonProperty(Required = Required.Always)]
        public string ActivatedPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string DeactivatedPosition { get; set; }
    }
}
