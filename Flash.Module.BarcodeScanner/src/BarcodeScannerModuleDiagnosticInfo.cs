using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.BarcodeScanner;

public class BarcodeScannerModuleDiagnosticInfo : DiagnosticInfo
{
    public string ScannerStatus { get; set; }
}
