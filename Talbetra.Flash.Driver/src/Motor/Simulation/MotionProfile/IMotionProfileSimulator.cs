namespace Talbetra.Flash.Driver.Motor.Simulation.MotionProfile;

/// <summary>
/// Computes the motion of a simulated motor towards a set-point, one millisecond per <see cref="Update"/>.
/// Units are native: steps, steps/s, steps/s².
/// </summary>
public interface IMotionProfileSimulator
{
    double Position { get; }

    double Velocity { get; }

    double Acceleration { get; }

    double MaxVelocity { get; set; }

    double MaxAcceleration { get; set; }

    /// <summary>
    /// True once the set-point was reached and the motor stands still.
    /// </summary>
    bool IsFinished { get; }

    /// <summary>
    /// Stands the motor still at <paramref name="position"/>.
    /// </summary>
    void Reset(double position);

    /// <summary>
    /// Advances the motion to the time <paramref name="elapsedMillis"/> (ms since the move began) and returns the position.
    /// </summary>
    double Update(double setPoint, long elapsedMillis);
}
