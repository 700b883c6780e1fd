using Flash.DataModel.EventArguments;

namespace Flash.Features.Business.InternalReporting.Abstractions;

/// <summary>
/// Tells the UI when the gripper calibration starts or ends on an axis.
/// </summary>
public interface IGripperCalibrationProgressNotifier
{
    void NotifyGripperCalibrationAxis(GripperAxisCalibrationArgs args);
}
