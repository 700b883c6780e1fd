/*
 * Maps a scanner settings object to a concrete IBarcodeScanner by switching on its Type, handing
 * each scanner the logger held since construction. The two serial-port devices also get a fresh
 * FlashSerialPort built from the same settings object, so every Create call opens a separate port
 * wrapper.
 */
using System;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DataLogic;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DE2120;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra;
using Talbetra.Flash.Common.Logger;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core;

public class BarcodeScannerFactory : IBarcodeScannerFactory
{
    private readonly ICSWLogger _logger;

    public BarcodeScannerFactory(ICSWLogger logger)
    {
        _logger = logger;
    }

    public IBarcodeScanner Create(BarcodeScannerSettings setting)
    {
        switch (setting.Type)
        {
            case BarcodeScannerType.ZEBRA_SR_1:
                return new ZebraScanner(setting, _logger);
            case BarcodeScannerType.SR_FAKE_XML:
                return new BarcodeScannerSimulator(setting, _logger);
            case BarcodeScannerType.KY_BL660M:
                return new KeyenceBL600SimulationScanner(setting);
            case BarcodeScannerType.DLMATRIX120:
                // The cast through object is checked only at runtime: it throws
                // InvalidCastException unless the settings instance is really a
                // SerialPortSettings.
                return new DLMatrix120Scanner(setting, _logger, new FlashSerialPort((SerialPortSettings)(object)setting));
            case BarcodeScannerType.DE_2120:
                return new DE2120BarcodeScanner(setting, _logger, new FlashSerialPort((SerialPortSettings)(object)setting));
            default:
                // Any Type without a case, including an undefined enum value, ends here, so a new
                // BarcodeScannerType needs its own case.
                throw new ArgumentOutOfRangeException();
        }
    }
}
