/*
 * Holds time estimates for the thermocycler, primer roller and imager, each in its own required
 * section. Every estimate inside the two sections defined here is required, so a missing entry
 * fails the whole read.
 */
using Flash.Common.Configuration;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class TimeEstimationConfigJson : ConfigJson<TimeEstimationConfigJson>
    {
        [JsonProperty(Required = Required.Always)]
        public ThermocyclerEstimations ThermocyclerEstimations { get; set; }

        [JsonProperty(Required = Required.Always)]
        public PrimerRollerEstimations PrimerRollerEstimations { get; set; }

        [JsonProperty(Required = Required.Always)]
        public ImagerEstimations ImagerEstimations { get; set; }
    }

    /// <summary>
    /// One int per thermocycler operation, plus two arrays of doubles for ramping up and down.
    /// </summary>
    public class ThermocyclerEstimations
    {
        [JsonProperty(Required = Required.Always)]
        public int RetrieveFromTcWithUnClamp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int RetrieveFromPrimerRollerServiceUnclamp { get; set; }

        [JsonProperty(Required = Required.Always)] public int StoreWithShortUnclamp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int RetrieveFromPrimerRoller { get; set; }

        [JsonProperty(Required = Required.Always)] public int Clamp { get; set; }

        [JsonProperty(Required = Required.Always)] public int EnableTC { get; set; }

        [JsonProperty(Required = Required.Always)] public int DisableTC { get; set; }

        [JsonProperty(Required = Required.Always)] public int CoolingDown { get; set; }

        /// <summary>
        /// These arrays are required but may hold any number of values; nothing in this class fixes
        /// their length.
        /// </summary>
        [JsonProperty(Required = Required.Always)] public double[] RampingUpFormula { get; set; }

        [JsonProperty(Required = Required.Always)] public double[] RampingDownFormula { get; set; }
    }

    /// <summary>
    /// One required int per primer roller operation, from clamp and fill through roll, store and
    /// homing.
    /// </summary>
    public class PrimerRollerEstimations
    {
        [JsonProperty(Required = Required.Always)]
        public int UnClamp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Clamp { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Filling { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Roll { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int RetrieveFromDrawer { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Store { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int PrepareToRoll { get; set; }

        [JsonProperty(Required = Required.Always)]
        public int Homing { get; set; }
    }
}
