/*
 * Step that names an arm to wait on. It holds only the arm name and prints it with the step name.
 */
using System;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceArmWait : Sequence
    {
        public string? ArmName { get; set; }

        public override string ToString()
        {
            return $"name='{Name}' type={GetType().Name}, arm_name={ArmName}";
        }
    }
}
