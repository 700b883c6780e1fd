using System.Collections.Generic;

namespace Talbetra.Flash.Driver.Diagnostics;

public class ArmDiagnosticInfo : DiagnosticInfo
{
    public IEnumerable<MotorDiagnosticInfo> MotorDiagnostics { get; set; } = new List<MotorDiagnosticInfo>();
}
