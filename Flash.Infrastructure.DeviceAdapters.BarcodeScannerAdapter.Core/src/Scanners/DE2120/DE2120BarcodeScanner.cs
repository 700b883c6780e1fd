using System.IO.Ports;
using System.Text.RegularExpressions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Utility;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

#nullable enable

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.DE2120;

public class DE2120BarcodeScanner : IBarcodeScanner, IDevice
{
    private readonly ICSWLogger _logger;
    private readonly IFlashSerialPort _flashSerialPort;
    private readonly int _rescanCycles;
    private readonly int _serialProbeIterations;
    private readonly int _serialSleepInMs;
    private readonly string _serialScanTrigger;

    private readonly object _sync = new();
    private readonly Regex _barcodeRegex = new($"([0-9]{{26}}?)", RegexOptions.Compiled);
    private readonly string _serialStopTrigger = "^_^SLEEP.";

    private volatile string? _lastScanResult;

    public DE2120BarcodeScanner(BarcodeScannerSettings scannerSetting, ICSWLogger logger, IFlashSerialPort flashSerialPort)
    {
        Settings = scannerSetting;

        var settings = (DE2120ScannerSettings)scannerSetting;

        _logger = logger;
        _flashSerialPort = flashSerialPort;
        _serialScanTrigger = settings.ScanTrigger;
        _rescanCycles = settings.RescanCycles;
        _serialProbeIterations = settings.SerialProbeIterations;
        _serialSleepInMs = settings.SerialSleepInMs;

        _flashSerialPort.AssignDataReceived(Port_DataReceived);
    }

    public event OneValueEventHandler<string>? BarcodeScanned;
    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <value>
    /// The settings.
    /// </value>
    public BarcodeScannerSettings Settings { get; }

    /// <summary>
    /// Writes the name of this instance to the string return by the ToString() method.
    /// </summary>
    public override string ToString()
    {
        return Settings.Name;
    }

    /// <summary>
    /// Gets the result of reading of the barcode from the device. This method always returns value no more than 1.
    /// </summary>
    /// <param name="maxReadCount"> Maximum count of barcodes to read, not utilized, instead of count of return value will be used always.</param>
    /// <returns>
    /// Array with maximum of length 1 containing result of reading of the barcode from the device. Empty array otherwise.
    /// </returns>
    public string[] GetScanResult(int maxReadCount = 8)
    {
        lock (_sync)
        {
            string? result = _lastScanResult;
            _lastScanResult = null;
            return result == null ? Array.Empty<string>() : new[] { result };
        }
    }

    /// <summary>
    /// Gets a human readable information about the status of this device
    /// This information will be displayed in MOS status bar
    /// </summary>
    /// <returns>
    /// A human readable information about status
    /// </returns>
    public string GetStatus()
    { 
        string[] portNames = _flashSerialPort.GetPortNames();
        
        return portNames.Contains(_flashSerialPort.PortName)
            ? $"OK, found serial port {_flashSerialPort.PortName}, port opened {_flashSerialPort.IsOpen} "
            : $"ERR, unable to find serial port {_flashSerialPort.PortName} ";
    }

    /// <summary>
    /// Initialization required by the device.
    /// </summary>
    public void Initialize()
    {
        _logger.LogInfo($"Open barcode port {_flashSerialPort.PortName}.");

        _flashSerialPort.Open();
    }

    /// <summary>
    /// Shutting down the device.
    /// </summary>
    public void Shutdown()
    {
        _logger.LogInfo($"Close barcode serial port.");

        _flashSerialPort.Close();
        _lastScanResult = null;
    }

    /// <summary>
    /// Start scan command. Results will be stored to <see cref="_lastScanResult"/> when serial port returns data, use <see cref="GetScanResult"/> to get last result
    /// </summary>
    public bool StartScan()
    {
        lock (_sync)
        {
            for (var i = 1; i <= _rescanCycles; i++)
            {
                _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, Clearing COM port buffer.");
                _flashSerialPort.ClearBuffer();
                Thread.Sleep(3);

                _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, Triggering scanning, scanTrigger='{_serialScanTrigger}'.");
                _flashSerialPort.Write(_serialScanTrigger);

                _lastScanResult = ReadFromPortAndParse();

                if (!string.IsNullOrWhiteSpace(_lastScanResult))
                {
                    _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, scanning successful, Barcode returned: '{_lastScanResult}'.");
                    return true;
                }

                if (i >= _rescanCycles)
                {
                    _logger.LogError($"{ToString()} ATTEMPT: {i}/{_rescanCycles}, scanning not successful, NO MORE RETRY triggering scanning.");
                    return false;
                }
                // Clearing the scanner
                if (_serialSleepInMs * _serialProbeIterations < 8000)
                {
                    _logger.LogInfo($"ATTEMPT: {i}/{_rescanCycles}, ({_serialStopTrigger}) Stopping scanning before next try.");
                    StopScanning();
                }
            }
        }

        _logger.LogError($"{ToString()} scanning not successful, EXIT.");
        return false;
    }
    /// <summary>
    /// Stop scan
    /// </summary>
    public bool StopScan()
    {
        lock (_sync)
        {
            _logger.LogInfo("Stop scan");

            _flashSerialPort.Write(_serialStopTrigger);
            _flashSerialPort.Write(_serialStopTrigger);
            _flashSerialPort.Write(_serialStopTrigger);

            return true;
        }
    }


    private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        _logger.LogInfo($"Event DataReceived from port was fired, eve arg type: '{e.EventType}'.");
    }

    /// <summary>
    /// Reads from port and parses a barcode.
    /// This reads a 26 digit long barcode from the COM port, multiple times in the configured interval.
    /// </summary>
    private string? ReadFromPortAndParse()
    {
        lock (_sync)
        {
            _logger.LogInfo("Reading scanned barcode.");

            for (var i = 1; i <= _serialProbeIterations; i++)
            {
                Thread.Sleep(_serialSleepInMs);

                var serialRawData = _flashSerialPort.ReadExisting();

                _logger.LogInfo($"Attempt {i}/{_serialProbeIterations}, Read from port: '{serialRawData}'");

                var barcodeValue = _barcodeRegex.Matches(serialRawData)
                            .Where(x => x.Success)
                            .Select(x => x.Value)
                            .FirstOrDefault();

                if (!string.IsNullOrEmpty(barcodeValue))
                {
                    _logger.LogInfo($"Attempt {i}/{_serialProbeIterations}, Success, barcode remembered: '{barcodeValue}', (value computed base on input raw data: '{serialRawData}').");

                    return barcodeValue;
                }

                _logger.LogWarn($"{ToString()}, Attempt {i}/{_serialProbeIterations} failed, Incorrect value read from port: '{serialRawData}'),.");
            }

            _logger.LogError($"{ToString()}, Cannot read proper barcode from serial port, NO MORE RETRY");

            return null;
        }
    }

    private void StopScanning()
    {
        _flashSerialPort.Write(_serialStopTrigger);
        Thread.Sleep(5);
        _flashSerialPort.Write(_serialStopTrigger);
        Thread.Sleep(5);
        _flashSerialPort.Write(_serialStopTrigger);
        Thread.Sleep(5);
    }
}
