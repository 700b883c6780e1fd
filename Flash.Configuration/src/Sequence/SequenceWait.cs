/*
 * Fixed wait step that holds one integer period, printed with the step name.
 */
using System;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceWait : Sequence
    {
        public int Period { get; set; }

        public override string ToString()
        {
            return $"name='{Name}', type={GetType().Name}, period={Period}";
        }
    }
}
