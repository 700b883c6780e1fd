/*
 * Press step that names a motor and an integer force. The inherited wait mode decides, through
 * Execute, whether the caller blocks until the action finishes.
 */
using System;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceStartPress : WaitAbleSequence
    {
        public int Force { get; set; }
    
        public string MotorName { get; set; }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, motor_name={Convert.ToString(MotorName)}, force={Force}, wait={WaitUntilDone}";
        }
    }
}
