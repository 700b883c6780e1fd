/*
 * Arm move step whose target is stored in XML as "x,y,z" or "x,y,z,r" text and parsed into
 * Coordinates on demand. The constructor sets the text to "0,0,0", so a step without a Position
 * element still parses to the origin.
 */
using System;
using System.Xml.Serialization;
using Flash.Common.Coordinate;
using Talbetra.Flash.Driver.Utility;
using Axis = Flash.Common.Coordinate.Axis;

namespace Flash.Configuration.Sequence
{
    [Serializable]
    public class SequenceMultiAxisArmMove : WaitAbleSequence
    {
        #region constructor

        public SequenceMultiAxisArmMove()
        {
            PositionXYZR = "0,0,0";
            Velocity = 0;
            Acceleration = 0;
        }

        #endregion

        public double Acceleration { get; set; }

        public double Velocity { get; set; }

        public string ArmName { get; set; }

        [XmlElement("Position")]
        public string PositionXYZR { get; set; }

        [XmlIgnore]
        public Coordinates Position
        {
            get
            {
                // At most four pieces are split off, so anything past the third comma stays in the
                // fourth piece. Empty pieces are dropped.
                var p = PositionXYZR.Split(new[] { ',' }, 4, StringSplitOptions.RemoveEmptyEntries); // Using 4 will protect any additional tokens after this one.
                Coordinates coord = null;
                double x = 0, y = 0, z = 0;
                bool isCorrect =  p.Length >= 3 &&
                                  double.TryParse(p[0], out x) &&  
                                  double.TryParse(p[1], out y) &&  
                                  double.TryParse(p[2], out z);

                if (isCorrect)
                {
                    coord = new Coordinates(Axis.X, x, Axis.Y, y, Axis.Z, z);
                }

                // The fourth piece is optional and sets the Theta axis, e.g. "10,20,5,90" gives X
                // 10, Y 20, Z 5 and Theta 90. coord is non-null here because isCorrect was already
                // true.
                if (isCorrect && p.Length > 3)
                {
                    isCorrect = double.TryParse(p[3], out var r);
                    if (isCorrect)
                    {
                        coord[Axis.Theta] = r;
                    }
                }
                
                // Fewer than three pieces or any unparsable piece, e.g. "1,2" or "1,2,3,a", ends
                // here with an exception.
                if (!isCorrect)
                {
                    throw new TalbetraException("Invalid position " + PositionXYZR + " in sequence.");
                }

                return coord;
            }
        }

        public override string ToString()
        {
            return
                $"name='{Convert.ToString(Name)}', type={GetType().Name}, arm_name={Convert.ToString(ArmName)}, pos={Convert.ToString(PositionXYZR)}, vel={Velocity}, acc={Acceleration}, wait={WaitUntilDone}";
        }
    }
}
