/*
 * Holds immutable thermocycler limits: temperature, duration, step iteration and step count
 * ranges, plus a ramping speed with its own minimum and maximum. Newtonsoft fills it through the
 * marked constructor, and each key is required.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class TCCapabilityInfo
    {
        /// <summary>
        /// Parameters are listed in a different order from the properties; Newtonsoft binds JSON
        /// keys by name, but direct callers must follow this order, where each minimum comes before
        /// its maximum.
        /// </summary>
        [JsonConstructor]
        public TCCapabilityInfo(float minCyclingTemperature, float maxCyclingTemperature,
            int minCyclingDuration, int maxCyclingDuration,
            int minCyclingStepIteration, int maxCyclingStepIteration,
            int minCyclingStepCount, int maxCyclingStepCount,
            float rampingSpeed, float minRampingSpeed, float maxRampingSpeed)
        {
            // Values are stored as given; the constructor does not check that a minimum is below
            // its maximum or that RampingSpeed lies between MinRampingSpeed and MaxRampingSpeed.
            MinCyclingTemperature = minCyclingTemperature;
            MaxCyclingTemperature = maxCyclingTemperature;
            MinCyclingDuration = minCyclingDuration;
            MaxCyclingDuration = maxCyclingDuration;
            MinCyclingStepIteration = minCyclingStepIteration;
            MaxCyclingStepIteration = maxCyclingStepIteration;
            MinCyclingStepCount = minCyclingStepCount;
            MaxCyclingStepCount = maxCyclingStepCount;
            RampingSpeed = rampingSpeed;
            MinRampingSpeed = minRampingSpeed;
            MaxRampingSpeed = maxRampingSpeed;
        }

        /// <summary>
        /// Get-only, so these values cannot change after construction.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MaxCyclingTemperature { get; }
            
        [JsonProperty(Required = Required.Always)]
        public float MaxRampingSpeed { get; }
            
        [JsonProperty(Required = Required.Always)]
        public float MinCyclingTemperature { get; }
            
        [JsonProperty(Required = Required.Always)]
        public float MinRampingSpeed { get; }
            
        [JsonProperty(Required = Required.Always)]
        public float RampingSpeed { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MaxCyclingDuration { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MaxCyclingStepCount { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MaxCyclingStepIteration { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MinCyclingDuration { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MinCyclingStepCount { get; }
            
        [JsonProperty(Required = Required.Always)]
        public int MinCyclingStepIteration { get; }
     }
}
