/*
 * Unclamp move settings; Position and Acceleration are integers, while Velocity is a double.
 */
namespace Flash.DataModel.MechanicalTeaching
{
    public class PressureArmUnclamp
    {
        #region Properties

        public int Position { get; set; }

        public double Velocity { get; set; }

        public int Acceleration { get; set; }

        #endregion Properties
    }
}
