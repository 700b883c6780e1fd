/*
 * Holds one target in native units, built by FlashMotor from mapped way-point values.
 */
namespace Talbetra.Flash.Driver.Motor
{
    public class MotorTarget
    {
        /// <summary>
        /// Leaves all three values NaN.
        /// </summary>
        public MotorTarget() : this(double.NaN, double.NaN, double.NaN)
        {
        }

        public MotorTarget(double pos, double vel, double acc)
        {
            Position = pos;
            Velocity = vel;
            Acceleration = acc;
        }

        public double Position { get; set; }

        public double Velocity { get; set; }

        public double Acceleration { get; set; }
    }
}
