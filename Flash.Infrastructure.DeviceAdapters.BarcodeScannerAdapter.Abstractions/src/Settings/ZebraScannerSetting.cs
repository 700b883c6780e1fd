namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// The Zebra scanner on the CoreScanner service.
/// </summary>
public class ZebraScannerSetting : BarcodeScannerSettings
{
    /// <summary>
    /// Milliseconds a decode session lasts; 0 takes 1500.
    /// </summary>
    public int DecodeTimeout { get; set; }

    public bool LogNativeCall { get; set; }

    public bool BeepOnDecode { get; set; }
}
