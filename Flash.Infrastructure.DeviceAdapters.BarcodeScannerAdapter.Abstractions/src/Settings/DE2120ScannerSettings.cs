namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

public class DE2120ScannerSettings : SerialPortSettings
{
    /// <summary>
    /// Command sent on the serial line to start a scan.
    /// </summary>
    public string ScanTrigger { get; set; }
    public int RescanCycles { get; set; }
    public int SerialProbeIterations { get; set; }
    public int SerialSleepInMs { get; set; }
}
