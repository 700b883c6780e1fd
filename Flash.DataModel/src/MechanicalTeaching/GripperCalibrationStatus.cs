namespace Flash.DataModel.MechanicalTeaching;

public enum GripperCalibrationStatus
{
    Start,
    End
}
