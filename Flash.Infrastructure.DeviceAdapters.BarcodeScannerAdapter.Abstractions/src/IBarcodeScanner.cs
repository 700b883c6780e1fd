using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;

/// <summary>
/// A barcode scanner as the factory builds it from its settings: a scan is started and stopped,
/// and its barcodes are then read with GetScanResult (or taken from BarcodeScanned as they come).
/// </summary>
public interface IBarcodeScanner
{
    event OneValueEventHandler<string> BarcodeScanned;

    BarcodeScannerSettings Settings { get; }

    void Initialize();

    void Shutdown();

    bool StartScan();

    bool StopScan();

    string[] GetScanResult(int maxReadCount = 8);

    /// <summary>
    /// A human readable status, starting with OK or ERR.
    /// </summary>
    string GetStatus();
}
