/*
 * Move step toward one of two states, with velocity and acceleration where zero is shown as a
 * default. Position is required in JSON. The DefaultValue attributes mark 0 as the default for
 * Json.NET's default value handling.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceTwoStateMove : WaitAbleSequence
    {
        [DefaultValue(0d)]
        public double Acceleration { get; set; }
    
        [DefaultValue(0d)]
        public double Velocity { get; set; }
    
        public string ArmName { get; set; }
    
        [JsonProperty(Required = Required.Always)]
        public TwoStatePosition Position { get; set; }
    
        public override string ToString()
        {
            // A zero velocity or acceleration prints as "default". Other values use the invariant
            // culture, e.g. 1.5 prints as "1.5" in any locale.
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, arm_name={Convert.ToString(ArmName)}, pos={Position}, vel={(Velocity.Equals(0d) ? "default" : Convert.ToString(Velocity, CultureInfo.InvariantCulture))}, acc={(Acceleration.Equals(0d) ? "default" : Convert.ToString(Acceleration, CultureInfo.InvariantCulture))}, wait={WaitUntilDone}";
        }
    }
}
