using Flash.Common.Configuration.Device;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Settings of a barcode scanner; the model's own settings derive from it.
/// </summary>
public class BarcodeScannerSettings : DeviceSettings<BarcodeScannerType>
{
}
