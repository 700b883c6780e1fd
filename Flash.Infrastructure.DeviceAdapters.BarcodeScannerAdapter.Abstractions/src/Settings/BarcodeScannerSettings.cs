using Flash.Common.Configuration.Device;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Settings of a scanner: its Name and Type (the factory builds by Type), and for simulators the
/// simulated scan time. Scanners with more settings read them from the derived classes.
/// </summary>
public class BarcodeScannerSettings : DeviceSettings<BarcodeScannerType>
{
    public BarcodeScannerSimulationSetting SimulationSetting { get; set; }
}
