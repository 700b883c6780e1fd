using System;

namespace Flash.Configuration.Sequence
{
    /// <summary>
    /// Stop-press step with no fields beyond the inherited name.
    /// </summary>
    public class SequenceStopPress : Sequence
    {
        public override string ToString()
        {
            return "name='" + Convert.ToString(Name) + "' type=" + GetType().Name;
        }
    }
}
