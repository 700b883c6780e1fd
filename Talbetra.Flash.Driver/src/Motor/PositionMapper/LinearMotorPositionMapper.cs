using System;

namespace Talbetra.Flash.Driver.Motor.PositionMapper;

/// <summary>
/// Converts between user units and native motor steps: position = steps * unitPerStep + offset;
/// distances, velocities and accelerations scale by unitPerStep only.
/// </summary>
public class LinearMotorPositionMapper
{
    private readonly double _unitPerStep;
    private readonly double _offset;

    public LinearMotorPositionMapper(double unitPerStep, double offset)
    {
        if (unitPerStep == 0 || double.IsNaN(unitPerStep))
            throw new ArgumentOutOfRangeException(nameof(unitPerStep), unitPerStep, "The unit per step must not be zero.");

        _unitPerStep = unitPerStep;
        _offset = offset;
    }

    public double NativeToPosition(double native) => native * _unitPerStep + _offset;

    public double PositionToNative(double position) => (position - _offset) / _unitPerStep;

    public double DistanceToNative(double distance) => distance / _unitPerStep;

    public double VelocityToNative(double velocity) => Math.Abs(velocity / _unitPerStep);

    public double AccelerationToNative(double acceleration) => Math.Abs(acceleration / _unitPerStep);
}
