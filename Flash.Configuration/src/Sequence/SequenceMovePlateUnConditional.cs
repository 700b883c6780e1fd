/*
 * Like the conditional plate move but without an arm name. It holds a motor name, two
 * plate-dependent positions, velocity, acceleration and the inherited wait mode.
 */
using System;
using Newtonsoft.Json;

namespace Flash.Configuration.Sequence
{
    public class SequenceMovePlateUnConditional : WaitAbleSequence
    {
        public double Acceleration { get; set; }
        public double PositionWithoutPlate { get; set; }
        public double PositionWithPlate { get; set; }
        public double Velocity { get; set; }

        public string? MotorName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}' type={GetType().Name}, motor_name={Convert.ToString(MotorName)}, pos_Plate={PositionWithPlate}, pos_noPlate={PositionWithoutPlate} vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
