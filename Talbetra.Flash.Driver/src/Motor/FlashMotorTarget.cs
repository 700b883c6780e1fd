/*
 * Holds one way-point in caller position units as floats; FlashMotor.MoveAbsolute widens each
 * value to double and maps it to a native MotorTarget.
 */
namespace Talbetra.Flash.Driver.Motor
{
    public class FlashMotorTarget
    {
        public FlashMotorTarget(float position, float velocity, float acceleration)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
        }

        public float Acceleration { get; set; }

        public float Position { get; set; }

        public float Velocity { get; set; }

        public override string ToString()
        {
            return $"pos={Position}, vel={Velocity}, acc={Acceleration}";
        }
    }
}
