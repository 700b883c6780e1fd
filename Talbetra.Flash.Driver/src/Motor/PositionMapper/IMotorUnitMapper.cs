namespace Talbetra.Flash.Driver.Motor.PositionMapper;

/// <summary>
/// Maps move arguments in user units to native motor units.
/// </summary>
public interface IMotorUnitMapper
{
    void MapMoveArg(double position, double velocity, double acceleration, out double mappedPosition,
        out double mappedVelocity, out double mappedAcceleration);

    double DistanceToNative(double distance);

    double NativeToPosition(double native);
}
