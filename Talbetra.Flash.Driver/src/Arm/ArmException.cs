using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// A motor of an arm reported an error while the arm waited for a movement.
/// </summary>
public class ArmException : TalbetraException
{
    public ArmException(string armName, ArmAxes axis, MotorErrorCode errCode, string message)
        : base($"[{armName}] axis {axis}: {message} ({errCode})")
    {
        ArmName = armName;
        Axis = axis;
        ErrCode = errCode;
    }

    public string ArmName { get; }

    public ArmAxes Axis { get; }

    public MotorErrorCode ErrCode { get; }
}
