using Talbetra.Flash.Common.Logger;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of a single motor axis (e.g. the thermocycler clamper).
/// </summary>
public class Axis1DArm : ArmBase, ISupportSequenceArm
{
    public Axis1DArm(ArmSetting setting, ICSWLogger logger) : base(setting, logger)
    {
    }
}
