namespace Talbetra.Flash.Driver.Arm;

public class ArmSetting
{
    public string Name { get; set; }
}
