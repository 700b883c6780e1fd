namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

public class DLMatrix120ScannerSetting : SerialPortSettings
{
}
