namespace Talbetra.Flash.Driver.Diagnostics;

public class HiPowerLedDiagnosticInfo : DeviceDiagnosticInfo
{
    public string CurrentInfo { get; set; }

    public string PowerOutputInfo { get; set; }

    public string TemperatureInfo { get; set; }
}
