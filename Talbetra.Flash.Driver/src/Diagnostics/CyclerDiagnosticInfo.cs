namespace Talbetra.Flash.Driver.Diagnostics;

public class CyclerDiagnosticInfo : DiagnosticInfo
{
    public string Status { get; set; }
}
