/*
 * Motor step described by a distance rather than a position, with its own velocity, acceleration
 * and wait mode. Its XML type name matches the class name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    [XmlType("SequenceMotorUnconditionalMove")]
    public class SequenceMotorUnconditionalMove : WaitAbleSequence
    {
        public double Acceleration { get; set; }
    
        public double Distance { get; set; }
    
        public double Velocity { get; set; }

        public string? MotorName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, motor_name={Convert.ToString(MotorName)}, distance={Distance}, vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
