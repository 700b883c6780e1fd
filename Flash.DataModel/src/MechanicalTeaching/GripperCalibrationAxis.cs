namespace Flash.DataModel.MechanicalTeaching;

public enum GripperCalibrationAxis
{
    X,
    Y,
    Z
}
