namespace Talbetra.Flash.Driver.Arm;

public enum ArmAxes
{
    X,
    Y,
    Z,
    C,
    Arm1,
    Fill,
    Clamp,
    Gripper,
    Normal,
    Axis1,
    Motor0,
    RollAxis,
    Grip,
    arm1,
    arm2,
}
