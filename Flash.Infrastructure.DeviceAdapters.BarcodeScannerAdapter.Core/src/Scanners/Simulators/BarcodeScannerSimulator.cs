using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.CustomTimer;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;

public class BarcodeScannerSimulator : IBarcodeScanner, IDevice, ISimulatedDevice
{
    private readonly HighResolutionTimer _scanTimer;
    private readonly ICSWLogger _logger;

    private readonly Queue<string> _continuousScanValues;
    private readonly Queue<string> _scannedStringQueue;
    private readonly object _syncRoot = new();
    private bool _isConnected;
    private bool _singleScanElapsedOnce;
    private string? _singleScanValue;
    private uint _timerElapsedCount;

    /// <summary>
    /// Instantiate <see cref="BarcodeScannerSimulator"/> in <b>SINGLE SCAN MODE</b>
    /// </summary>
    /// <param name="setting">Settings of the scanner</param>
    /// <param name="logger">An instance of logger</param>
    public BarcodeScannerSimulator(BarcodeScannerSettings setting, ICSWLogger logger)
    {
        Settings = setting;

        _logger = logger;

        var minTime = Settings.SimulationSetting?.MinimumScanTime ?? 250;

        _continuousScanValues = new Queue<string>(32);
        _scannedStringQueue = new Queue<string>(32);
        _scanTimer = new HighResolutionTimer(minTime);
        _scanTimer.Elapsed += ScanTimerElapsed;
        _isConnected = true;
    }
    /// <summary>
    /// Instantiate <see cref="BarcodeScannerSimulator"/> in specific mode
    /// </summary>
    /// <param name="setting">Settings of the scanner</param>
    /// <param name="continuousScanMode">Marker of continuous scan mode</param>
    /// <param name="logger">An instance of logger</param>
    public BarcodeScannerSimulator(BarcodeScannerSettings setting, bool continuousScanMode, ICSWLogger logger) : this (setting, logger)
    {
        ContinuousScanMode = continuousScanMode;
    }

    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <value>
    /// The settings.
    /// </value>
    public BarcodeScannerSettings Settings { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the simulate scanner is in continuous mode or not.
    /// </summary>
    public bool ContinuousScanMode { get; set; }

    /// <summary>
    /// Gets a value indicating whether the simulate scanner is currently in scan state.
    /// </summary>
    public bool IsScanning => _scanTimer.IsRunning;

    /// <summary>
    /// Gets a value indicating whether this is simulation of a device.
    /// </summary>
    /// <value>
    /// <c>true</c> if the instance represents a simulation of a physical device; otherwise, <c>false</c>.
    /// </value>
    public bool IsSimulatedDevice => true;

    /// <summary>
    /// Gets the connected status of the scanner
    /// </summary>
    public bool IsConnected
    {
        get => _isConnected;
        set
        {
            _isConnected = value;
            _logger.LogInfo($"{this}, connection to this sim is set to {(_isConnected ? "connected" : "disconnected")}");
        } 
    }

    /// <summary>
    /// All continuous scan queue.
    /// </summary>
    public IEnumerable<string> ContinuousScanQueue
    {
        get
        {
            lock (_syncRoot)
            {
                return _continuousScanValues.ToList();
            }
        }
    }

    ///<inheritdoc />
    public override string ToString()
    {
        return Settings.Name ?? base.ToString();
    }

    ///<inheritdoc />
    public void Initialize()
    {

    }

    ///<inheritdoc />
    public void Shutdown()
    {
        if (IsScanning)
        {
            _scanTimer.Stop(true);
        }
    }

    /// <summary>
    /// Clear the scan queue and its result. This method will have no effect if executed in <i>SINGLE SCAN MODE</i> scan mode.
    /// </summary>
    public void ClearContinuousScanQueue()
    {
        lock (_syncRoot)
        {
            _continuousScanValues.Clear();
            _scannedStringQueue.Clear();
            _logger.LogInfo($"{this}, next scanned strings queue cleared");
        }
    }

    /// <summary>
    /// Set the scan value which will be the result of the next scan process. This method will have no effect if executed in <i>SINGLE SCAN MODE</i> scan mode.
    /// </summary>
    /// <remarks>This method will block the calling thread if scan operation is in progress.</remarks>
    /// <param name="barcode">Value to enqueue.</param>
    public void EnqueueContinuousScan(string barcode)
    {
        if (string.IsNullOrEmpty(barcode))
        {
            return;
        }

        lock (_syncRoot)
        {
            _continuousScanValues.Enqueue(barcode);
            _logger.LogInfo($"{this}, '{barcode}' has been added to the next scanned strings queue");
        }
    }

    /// <summary>
    /// Enqueue scan values which will be the results of the next scan process(es). This method will have no effect if executed in <i>SINGLE SCAN MODE</i> scan mode.
    /// </summary>
    /// <remarks>This method will block the calling thread if scan operation is in progress.</remarks>
    /// <param name="barcodes">Collection of value to enqueue.</param>
    public void EnqueueContinuousScan(IEnumerable<string> barcodes)
    {
        foreach (string barcode in barcodes)
        {
            EnqueueContinuousScan(barcode);
        }
    }

    /// <summary>
    /// Get the result of the scanning process. <b>Note</b> including previous operation's result.
    /// </summary>
    /// <param name="maxReadCount">Maximum count of barcodes to read.</param>
    /// <returns>Array of scan result, or empty array</returns>
    public string[] GetScanResult(int maxReadCount = 8)
    {
        var stringResult = Array.Empty<string>();

        if (IsScanning)
        {
            _logger.LogInfo($"{this}, GetScanResult called while still scanning, returning empty array.");
            return stringResult;
        }

        lock (_syncRoot)
        {
            int take = Math.Min(maxReadCount, _scannedStringQueue.Count);

            stringResult = new string[take];
            for (int i = 0; i < take; i++)
            {
                stringResult[i] = _scannedStringQueue.Dequeue();
            }

            _logger.LogInfo($"{this}, GetScanResult commanded, read-count: {take:D2}/{maxReadCount:D2}, result: '{string.Join("|", stringResult)}'");
        }

        return stringResult;
    }

    /// <summary>
    /// Gets a human readable information about the status of this simulator.
    /// This information will be displayed in the MOS status bar.
    /// </summary>
    /// <returns>
    /// A human readable information about status
    /// </returns>
    public string GetStatus()
    {
        return "OK, simulated device";
    }

    /// <summary>
    /// Sets the scan values which will be the result of the next scan process. This method will have no effect if executed in <i>CONTINUOUS MODE</i> scan mode.
    /// </summary>
    /// <param name="barcode">Value to scan.</param>
    public void SetScanValue(string barcode)
    {
        if (!ContinuousScanMode)
        {
            _logger.LogInfo($"{this}, SetScanValue, '{barcode}' will be set as the next scan value");
            _singleScanValue = barcode;
        }
        else
        {
            _logger.LogInfo($"{this}, SetScanValue called while in continuous scan mode, this call will have no effect");
        }
    }

    /// <summary>
    /// Start the scan timer
    /// </summary>
    public bool StartScan()
    {
        _logger.LogInfo($"{this}, StartScan commanded");

        if (!IsConnected)
        {
            _logger.LogInfo($"{this}, StartScan command result: False");
            return false;
        }

        if (!IsScanning)
        {
            _scanTimer.Start();
            _timerElapsedCount = 0;
            _singleScanElapsedOnce = false;
        }

        _logger.LogInfo($"{this}, StartScan command result: True");
        return true;
    }

    /// <summary>
    /// Stop the scan timer
    /// </summary>
    public bool StopScan()
    {
        _logger.LogInfo($"{this}, StopScan commanded");

        if (!IsConnected)
        {
            _logger.LogInfo($"{this}, StopScan command result: False");
            return false;
        }

        if (IsScanning)
        {
            _scanTimer.Stop(true);
        }

        _logger.LogInfo($"{this}, StopScan command result: True");
        return true;
    }

    /// <summary>
    /// Timer elapsed callback
    /// </summary>
    private void ScanTimerElapsed(object sender, HighResolutionTimerElapsedEventArgs e)
    {
        lock (_syncRoot)
        {
            if (ContinuousScanMode && (_continuousScanValues.Count > 0))
            {
                string value = _continuousScanValues.Dequeue();
                _scannedStringQueue.Enqueue(value);

                _logger.LogDebug($"{this}, minimum scan time has elapsed for continuous scan mode, scanned-value: '{value}' will be added to scan results");
                if (BarcodeScanned != null)
                {
                    BarcodeScanned(this, value);
                    _logger.LogInfo($"{this}, invoking BarcodeScanned event, arg: '{value}'");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_singleScanValue) || _singleScanElapsedOnce)
                {
                    return;
                }

                _scannedStringQueue.Clear();
                _scannedStringQueue.Enqueue(_singleScanValue);

                _logger.LogDebug($"{this}, minimum scan time has elapsed for single scan mode, scanned-value: '{_singleScanValue}' will be the next scan result");
                if (BarcodeScanned != null && _timerElapsedCount == 0)
                {
                    BarcodeScanned(this, _singleScanValue);
                    _logger.LogInfo($"{this}, invoking BarcodeScanned event, arg: '{_singleScanValue}'");
                }

                _singleScanElapsedOnce = true;
            }
        }

        _timerElapsedCount++;
    }

    /// <inheritdoc/>
    public event OneValueEventHandler<string>? BarcodeScanned;
}
