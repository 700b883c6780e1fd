using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Utility;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

#nullable enable

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DataLogic;

/// <summary>
/// The DataLogic Matrix 120 on a serial port, modelled on <see cref="DE2120.DE2120BarcodeScanner"/>:
/// a scan writes the trigger command and reads one line, the decoded barcode, within the port's
/// read timeout; an empty line or a timeout triggers again, up to the configured count, and the
/// stop command ends the reading either way.
/// </summary>
public class DLMatrix120Scanner : IBarcodeScanner, IDevice
{
    private readonly ICSWLogger _logger;
    private readonly IFlashSerialPort _flashSerialPort;
    private readonly string _scanTrigger;
    private readonly string _stopTrigger;
    private readonly int _rescanCycles;
    private readonly object _sync = new();

    private volatile string? _lastScanResult;

    public DLMatrix120Scanner(BarcodeScannerSettings scannerSetting, ICSWLogger logger, IFlashSerialPort flashSerialPort)
    {
        Settings = scannerSetting;

        var settings = (DLMatrix120ScannerSetting)scannerSetting;

        _logger = logger;
        _flashSerialPort = flashSerialPort;
        _scanTrigger = settings.ScanTrigger;
        _stopTrigger = settings.StopTrigger;
        _rescanCycles = settings.RescanCycles;
    }

    public event OneValueEventHandler<string>? BarcodeScanned;

    public BarcodeScannerSettings Settings { get; }

    public override string ToString()
    {
        return Settings.Name;
    }

    /// <summary>
    /// Returns the last barcode read (at most one) and forgets it.
    /// </summary>
    public string[] GetScanResult(int maxReadCount = 8)
    {
        lock (_sync)
        {
            string? result = _lastScanResult;
            _lastScanResult = null;
            return result == null ? Array.Empty<string>() : new[] { result };
        }
    }

    public string GetStatus()
    {
        string[] portNames = _flashSerialPort.GetPortNames();

        return portNames.Contains(_flashSerialPort.PortName)
            ? $"OK, found serial port {_flashSerialPort.PortName}, port opened {_flashSerialPort.IsOpen} "
            : $"ERR, unable to find serial port {_flashSerialPort.PortName} ";
    }

    public void Initialize()
    {
        _logger.LogInfo($"Open barcode port {_flashSerialPort.PortName}.");

        _flashSerialPort.Open();
    }

    public void Shutdown()
    {
        _logger.LogInfo("Close barcode serial port.");

        _flashSerialPort.Close();
        _lastScanResult = null;
    }

    public bool StartScan()
    {
        lock (_sync)
        {
            try
            {
                for (var i = 1; i <= _rescanCycles; i++)
                {
                    _flashSerialPort.ClearBuffer();

                    _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, Triggering scanning, scanTrigger='{_scanTrigger}'.");
                    _flashSerialPort.Write(_scanTrigger);

                    _lastScanResult = ReadBarcode();

                    if (!string.IsNullOrWhiteSpace(_lastScanResult))
                    {
                        _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, scanning successful, Barcode returned: '{_lastScanResult}'.");
                        BarcodeScanned?.Invoke(this, _lastScanResult);
                        return true;
                    }
                }
            }
            finally
            {
                _flashSerialPort.Write(_stopTrigger);
            }
        }

        _logger.LogError($"{ToString()} scanning not successful, NO MORE RETRY.");
        return false;
    }

    public bool StopScan()
    {
        lock (_sync)
        {
            _logger.LogInfo("Stop scan");

            _flashSerialPort.Write(_stopTrigger);

            return true;
        }
    }

    private string? ReadBarcode()
    {
        try
        {
            var line = _flashSerialPort.ReadLine().Trim();
            return line.Length == 0 ? null : line;
        }
        catch (TimeoutException)
        {
            _logger.LogWarn($"{ToString()}, no barcode read within the port's read timeout.");
            return null;
        }
    }
}
