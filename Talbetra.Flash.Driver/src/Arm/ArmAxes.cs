namespace Talbetra.Flash.Driver.Arm
{
    /// <summary>
    ///     Axes of the arms, the keys of their axis settings (written by name in the settings).
    /// </summary>
    public enum ArmAxes
    {
        X,
        Y,
        Z,
        C,
        Clamp,
        Fill,
        Grip,
        Gripper,
        RollAxis,
        Axis1,
        Arm1,
        arm1,
        arm2,
        Motor0,
        Normal
    }
}
