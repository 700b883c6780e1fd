using Talbetra.Flash.Common.Logger;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of two motor axes (X and Y).
/// </summary>
public class Axis2DArm : ArmBase, ISupportSequenceArm
{
    public Axis2DArm(ArmSetting setting, ICSWLogger logger) : base(setting, logger)
    {
    }
}
