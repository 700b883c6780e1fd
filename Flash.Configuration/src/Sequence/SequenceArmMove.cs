/*
 * Arm move step whose target is kept in XML as an "x,y" text element and parsed to a 2D point on
 * demand. It also carries velocity, acceleration and the wait mode inherited from
 * WaitAbleSequence.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Utility;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceArmMove : WaitAbleSequence
    {
        public double Acceleration { get; set; }
    
        public double Velocity { get; set; }
    
        public string? ArmName { get; set; }
    
        [XmlElement("Position")]
        public string PositionXY { get; set; }
    
        [XmlIgnore]
        public Point2D Position
        {
            get
            {
                // Splitting into at most three pieces keeps anything after the second comma in one
                // trailing piece, which is ignored. Empty pieces are dropped, so "10,,20" reads as
                // 10 and 20.
                var p = PositionXY.Split(new[] { ',' }, 3, StringSplitOptions.RemoveEmptyEntries); // Using 3 will protect any additional tokens after this one.
                if (p.Length >= 2 && double.TryParse(p[0], out var x))
                {
                    if (double.TryParse(p[1], out var y))
                    {
                        return new Point2D(x, y);
                    }
                }
    
                // Reached when there are fewer than two pieces or either piece fails to parse,
                // e.g. "10" or "a,5". Numbers are parsed with the current culture.
                throw new TalbetraException("invalid position " + PositionXY + "in sequence");
            }
        }
    
        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, arm_name={Convert.ToString(ArmName)}, pos={Convert.ToString(PositionXY)}, vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
