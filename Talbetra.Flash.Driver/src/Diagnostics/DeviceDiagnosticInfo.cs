namespace Talbetra.Flash.Driver.Diagnostics;

public class DeviceDiagnosticInfo : DiagnosticInfo
{
    public string ExternalPowerInfo { get; set; }
}
