/*
 * Groups the diagnostic data of the optical filter arm and the high-power LED.
 */
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.Imager;

public class ImagerModuleDiagnosticInfo : DiagnosticInfo
{
    public ArmDiagnosticInfo OpticalFilterArmDiagnostic { get; set; }
    public HiPowerLedDiagnosticInfo HiPowerLedDiagnostic { get; set; }
}
