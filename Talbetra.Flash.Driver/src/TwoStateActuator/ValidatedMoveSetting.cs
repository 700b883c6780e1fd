/*
 * Positions and retry count for a validated move of a two-state actuator; every property must be
 * present when read from JSON.
 */
namespace Talbetra.Flash.Driver.TwoStateActuator
{
    using Newtonsoft.Json;

    public class ValidatedMoveSetting
    {
        /// <summary>
        /// Represents the number of time to re-try for validated move before throwing an error.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public byte IterationToError { get; set; }


        /// <summary>
        /// Include makes the serializer write this value even when it is 0.
        /// </summary>
        [JsonProperty(Required = Required.Always, DefaultValueHandling = DefaultValueHandling.Include)]
        public double ActivatedPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double DeactivatedPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double MinActivatedPosition { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double MaxActivatedPosition { get; set; }


        /// <summary>
        /// Returns a new instance with only ActivatedPosition copied; IterationToError and the
        /// other three positions stay 0.
        /// </summary>
        public ValidatedMoveSetting CreatePartialInstance()
        {
            return new ValidatedMoveSetting()
            {
                ActivatedPosition = ActivatedPosition
            };
        }
    }
}
