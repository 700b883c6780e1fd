using Flash.Common.Configuration.Device;

namespace Talbetra.Flash.Driver.Arm
{
    /// <summary>
    ///     Base of the arm settings; each kind of arm adds its axis settings.
    /// </summary>
    public abstract class ArmSetting : DeviceSettings
    {
    }
}
