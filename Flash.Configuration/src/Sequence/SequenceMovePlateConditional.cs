/*
 * Motor move step that carries two target positions, one for when a plate is present and one for
 * when it is not, plus velocity, acceleration, and arm and motor names. Nothing here chooses
 * between the two positions.
 */
using System;
using Newtonsoft.Json;

namespace Flash.Configuration.Sequence
{
    public class SequenceMovePlateConditional : WaitAbleSequence
    {
        public double Acceleration { get; set; }
        public double PositionWithoutPlate { get; set; }
        public double PositionWithPlate { get; set; }
        public double Velocity { get; set; }

        public string? ArmName { get; set; }
        public string? MotorName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}' type={GetType().Name}, arm_name={Convert.ToString(ArmName)}, motor_name={Convert.ToString(MotorName)}, pos_Plate={PositionWithPlate}, pos_noPlate={PositionWithoutPlate} vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
