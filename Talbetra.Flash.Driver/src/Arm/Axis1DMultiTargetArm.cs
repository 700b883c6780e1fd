using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of one motor axis that moves through a list of way-points (e.g. the primer fill plunger).
/// </summary>
public class Axis1DMultiTargetArm : ArmBase, ISupportSequenceArm
{
    private readonly ArmAxes _axis;

    public Axis1DMultiTargetArm(ArmSetting setting, ArmAxes axis, ICSWLogger logger) : base(setting, logger)
    {
        _axis = axis;
    }

    public FlashMotor Motor => Motors[_axis];

    public void Home(bool wait)
    {
        Home(_axis, wait);
    }

    /// <summary>
    /// Moves through the way-points in one command and waits until the last is reached.
    /// </summary>
    public void MoveWayPoints(params FlashMotorTarget[] wayPoints)
    {
        InvokeMoveStarted();
        Motor.MoveAbsolute(wayPoints, false);
        Wait(_axis);
        InvokeMoveStopped();
    }
}
