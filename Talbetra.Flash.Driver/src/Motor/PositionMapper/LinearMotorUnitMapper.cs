using System;

namespace Talbetra.Flash.Driver.Motor.PositionMapper;

/// <summary>
/// <see cref="IMotorUnitMapper"/> over a <see cref="LinearMotorPositionMapper"/>: a NaN velocity or acceleration
/// takes the default of the move setting, the velocity and acceleration are kept within their minimum and maximum.
/// </summary>
public class LinearMotorUnitMapper : IMotorUnitMapper
{
    private readonly LinearMotorPositionMapper _positionMapper;
    private readonly MotorMoveSetting _moveSetting;

    public LinearMotorUnitMapper(MotorUnitMapperSetting mapperSetting, MotorMoveSetting moveSetting)
    {
        _positionMapper = new LinearMotorPositionMapper(mapperSetting.UnitPerStep, mapperSetting.Offset);
        _moveSetting = moveSetting;
    }

    public void MapMoveArg(double position, double velocity, double acceleration, out double mappedPosition,
        out double mappedVelocity, out double mappedAcceleration)
    {
        var velVal = double.IsNaN(velocity) ? _moveSetting.Velocity : velocity;
        var accVal = double.IsNaN(acceleration) ? _moveSetting.Acceleration : acceleration;

        velVal = Math.Min(velVal, _moveSetting.MaxVelocity);
        velVal = Math.Max(velVal, _moveSetting.MinVelocity);
        accVal = Math.Min(accVal, _moveSetting.MaxAcceleration);
        accVal = Math.Max(accVal, _moveSetting.MinAcceleration);

        mappedPosition = _positionMapper.PositionToNative(position);
        mappedVelocity = _positionMapper.VelocityToNative(velVal);
        mappedAcceleration = _positionMapper.AccelerationToNative(accVal);
    }

    public double DistanceToNative(double distance) => _positionMapper.DistanceToNative(distance);

    public double NativeToPosition(double native) => _positionMapper.NativeToPosition(native);
}
