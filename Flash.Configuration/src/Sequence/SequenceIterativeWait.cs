/*
 * Wait step holding a list of periods. In XML each period is written as a repeated Period element
 * rather than inside a wrapping list element.
 */
using System;
using System.Collections.Generic;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceIterativeWait : Sequence
    {
        [System.Xml.Serialization.XmlElement("Period")]
        public List<int>? Periods { get; set; }

        public override string ToString()
        {
            return $"name='{Name}, type={GetType().Name}, periods={string.Join(", ", Periods!)}";
        }
    }
}
