using Flash.DataModel.Tasks;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;

/// <summary>
/// Grip of the gripper at an activated position being calibrated.
/// </summary>
public class HandGripperCalibrationTask : TaskBase
{
    public HandGripperCalibrationTask(double activatedPosition)
    {
        ActivatedPosition = activatedPosition;
    }

    public double ActivatedPosition { get; }
}
