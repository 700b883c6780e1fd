namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

public class BarcodeScannerSimulationSetting
{
    /// <summary>
    /// Milliseconds a simulated scan takes before its barcode is read.
    /// </summary>
    public int MinimumScanTime { get; set; }
}
