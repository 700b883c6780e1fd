namespace Talbetra.Flash.Driver.Diagnostics;

/// <summary>
/// Diagnostic state of a device, an arm or a module, named by its identifier.
/// </summary>
public class DiagnosticInfo
{
    public string Identifier { get; set; }
}
