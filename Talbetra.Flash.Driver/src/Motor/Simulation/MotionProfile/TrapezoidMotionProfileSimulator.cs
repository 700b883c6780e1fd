using System;

namespace Talbetra.Flash.Driver.Motor.Simulation.MotionProfile;

/// <summary>
/// Trapezoidal velocity profile: accelerates with <see cref="MaxAcceleration"/> up to <see cref="MaxVelocity"/>,
/// cruises, and decelerates so that it stops on the set-point.
/// </summary>
public class TrapezoidMotionProfileSimulator : IMotionProfileSimulator
{
    private long _lastMillis;

    public double Position { get; private set; }

    public double Velocity { get; private set; }

    public double Acceleration { get; private set; }

    public double MaxVelocity { get; set; }

    public double MaxAcceleration { get; set; }

    public bool IsFinished { get; private set; } = true;

    public void Reset(double position)
    {
        Position = position;
        Velocity = 0;
        Acceleration = 0;
        IsFinished = true;
        _lastMillis = 0;
    }

    public double Update(double setPoint, long elapsedMillis)
    {
        if (!(MaxVelocity > 0) || double.IsInfinity(MaxVelocity))
            throw new ArgumentOutOfRangeException(nameof(MaxVelocity), MaxVelocity, "The simulated velocity must be positive.");

        var dt = (elapsedMillis > _lastMillis ? elapsedMillis - _lastMillis : 1) / 1000.0;
        _lastMillis = elapsedMillis;

        var distance = setPoint - Position;
        if (Math.Abs(distance) < 1e-9 && Velocity == 0)
            return Finish(setPoint);

        IsFinished = false;
        var direction = Math.Sign(distance);
        var maxAcceleration = MaxAcceleration > 0 ? MaxAcceleration : double.MaxValue;
        var stoppingDistance = Velocity * Velocity / (2 * maxAcceleration);

        double newVelocity;
        if (Velocity * direction < 0 || stoppingDistance >= Math.Abs(distance))
        {
            // moving away from the set-point, or close enough that it must brake now
            newVelocity = Velocity - Math.Sign(Velocity) * Math.Min(maxAcceleration * dt, Math.Abs(Velocity));
        }
        else
        {
            newVelocity = Velocity + direction * Math.Min(maxAcceleration * dt, MaxVelocity);
            newVelocity = Math.Clamp(newVelocity, -MaxVelocity, MaxVelocity);
        }

        Acceleration = (newVelocity - Velocity) / dt;
        var newPosition = Position + (Velocity + newVelocity) / 2 * dt;
        Velocity = newVelocity;

        // reaching or passing the set-point ends the move on it; standing still just short of it too
        if (Math.Sign(setPoint - newPosition) != direction || (Velocity == 0 && Math.Abs(setPoint - newPosition) <= maxAcceleration * dt * dt))
            return Finish(setPoint);

        Position = newPosition;
        return Position;
    }

    private double Finish(double setPoint)
    {
        Position = setPoint;
        Velocity = 0;
        Acceleration = 0;
        IsFinished = true;
        return Position;
    }
}
