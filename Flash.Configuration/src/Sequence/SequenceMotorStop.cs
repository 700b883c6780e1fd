/*
 * Stop step that names an arm and a motor. It derives directly from Sequence, so it carries no
 * wait mode.
 */
using System;

namespace Flash.Configuration.Sequence
{
    public class SequenceMotorStop : Sequence
    {
        public string? ArmName { get; set; }
        public string? MotorName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}' type={GetType().Name}, arm_name={Convert.ToString(ArmName)}, motor_name={Convert.ToString(MotorName)}";
        }
    }
}
