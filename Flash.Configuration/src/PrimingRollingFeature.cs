/*
 * Holds immutable fill offsets and minimum and maximum prime position, velocity and acceleration,
 * set once through the constructor that Newtonsoft calls while reading JSON.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class PrimingRollingFeature
    {
        /// <summary>
        /// Newtonsoft matches JSON keys to these parameters by name, not position, so key order in
        /// the file does not matter; code constructing this directly must follow the parameter
        /// order.
        /// </summary>
        [JsonConstructor]
        public PrimingRollingFeature(float offsetFillRow, float offsetFillCol,
            float minPrimePos, float maxPrimePos,
            float minPrimeVel, float maxPrimeVel,
            float minPrimeAcc, float maxPrimeAcc)
        {
            OffsetFillRow = offsetFillRow;
            OffsetFillCol = offsetFillCol;
            MinPrimePos = minPrimePos;
            MaxPrimePos = maxPrimePos;
            MinPrimeVel = minPrimeVel;
            MaxPrimeVel = maxPrimeVel;
            MinPrimeAcc = minPrimeAcc;
            MaxPrimeAcc = maxPrimeAcc;
        }

        /// <summary>
        /// Get-only properties cannot be set after construction; Required.Always still makes each
        /// key mandatory.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float OffsetFillRow { get; }

        [JsonProperty(Required = Required.Always)]
        public float OffsetFillCol { get; }

        [JsonProperty(Required = Required.Always)]
        public float MinPrimePos { get; }

        [JsonProperty(Required = Required.Always)]
        public float MaxPrimePos { get; }

        [JsonProperty(Required = Required.Always)]
        public float MinPrimeVel { get; }

        [JsonProperty(Required = Required.Always)]
        public float MaxPrimeVel { get; }

        [JsonProperty(Required = Required.Always)]
        public float MinPrimeAcc { get; }

        [JsonProperty(Required = Required.Always)]
        public float MaxPrimeAcc { get; }
    }
}
