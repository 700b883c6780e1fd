using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;

/// <summary>
/// Builds the IBarcodeScanner that the settings' Type names.
/// </summary>
public interface IBarcodeScannerFactory
{
    IBarcodeScanner Create(BarcodeScannerSettings setting);
}
