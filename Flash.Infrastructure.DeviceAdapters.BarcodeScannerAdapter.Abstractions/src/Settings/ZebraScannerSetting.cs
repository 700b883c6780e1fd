namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

public class ZebraScannerSetting : BarcodeScannerSettings
{
    /// <summary>
    /// Milliseconds a decode session lasts; 0 takes the default.
    /// </summary>
    public int DecodeTimeout { get; set; }
    public bool BeepOnDecode { get; set; }
    public bool LogNativeCall { get; set; }
}
