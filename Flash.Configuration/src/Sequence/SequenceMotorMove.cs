/*
 * Move step for one named motor to a position at a given velocity and acceleration. In XML it is
 * named SequenceMove, which the JSON template converter also uses as its type key. In JSON the
 * motion values and the motor name are required, while the arm name may be omitted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    [XmlType("SequenceMove")]
    public class SequenceMotorMove : WaitAbleSequence
    {
        [JsonProperty(Required = Required.Always)]
        public double Acceleration { get; set; }
    
        [JsonProperty(Required = Required.Always)]
        public double Position { get; set; }
    
        [JsonProperty(Required = Required.Always)]
        public double Velocity { get; set; }

        public string? ArmName { get; set; }
    
        [JsonProperty(Required = Required.Always)]
        public string? MotorName { get; set; }
    
        public override string ToString()
        {
            return $"name='{Name}' type={GetType().Name}, arm_name={ArmName}, motor_name={MotorName}," +
                   $" pos={Position}, vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
