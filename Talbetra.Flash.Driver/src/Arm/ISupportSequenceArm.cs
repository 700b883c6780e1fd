namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm whose motors the named motion sequences move.
/// </summary>
public interface ISupportSequenceArm
{
    ArmAxes GetAxisByMotorName(string motorName);

    void Home(ArmAxes axis, bool wait = true);

    void MoveAbsolute(ArmAxes axis, double position, double velocity = double.NaN, double acceleration = double.NaN, bool wait = false);

    void Stop(ArmAxes axis);
}
