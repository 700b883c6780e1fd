namespace Flash.Driver.DeviceDependency;

/// <summary>
/// One leg of a simulated move: target in steps, velocity in steps/s, acceleration in steps/s² (0 = at once).
/// </summary>
internal readonly record struct Segment(double Target, double Velocity, double Acceleration)
{
    /// <summary>
    /// Seconds a trapezoid (or triangle) profile needs for <paramref name="distance"/> steps.
    /// </summary>
    public double Duration(double distance)
    {
        distance = System.Math.Abs(distance);
        if (Acceleration <= 0)
            return distance / Velocity;

        return distance >= Velocity * Velocity / Acceleration
            ? distance / Velocity + Velocity / Acceleration
            : 2 * System.Math.Sqrt(distance / Acceleration);
    }

    /// <summary>
    /// Steps covered after <paramref name="seconds"/> of a move over <paramref name="distance"/> steps.
    /// </summary>
    public double Covered(double distance, double seconds)
    {
        distance = System.Math.Abs(distance);
        var total = Duration(distance);
        if (seconds >= total)
            return distance;
        if (Acceleration <= 0)
            return Velocity * seconds;

        var peak = System.Math.Min(Velocity, System.Math.Sqrt(distance * Acceleration));
        var rampTime = peak / Acceleration;
        if (seconds < rampTime)
            return 0.5 * Acceleration * seconds * seconds;
        if (seconds < total - rampTime)
            return 0.5 * Acceleration * rampTime * rampTime + peak * (seconds - rampTime);

        var left = total - seconds;
        return distance - 0.5 * Acceleration * left * left;
    }
}
