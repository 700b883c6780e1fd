/*
 * Simulates a scanner that reads two barcodes at a time, taking them from a text file instead of
 * hardware. StartScan reloads the file on each call, splits it into one flat list and copies the
 * next two entries into a fixed two-slot array, starting at the position set by SetSlotToScan.
 * GetScanResult hands that array back. SetShouldScanBarcode decides whether the slots get barcodes
 * and BarcodeScanned fires, or the slots are set to null. Connect, Disconnect and StopScan only
 * take the lock.
 */
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Utility;

#nullable enable

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;

public sealed class KeyenceBL600SimulationScanner : IBarcodeScanner, IDevice, ISimulatorBarcodeScanner
{
    // KeyenceBL600 read max 2 barcodes at one time
    private const int EXPECTED_BARCODE_PER_SCAN = 2;
    private readonly string _simBarcodeScanResultFile;
    private readonly List<string> _scannedBarcode = new();
    private readonly object _syncRoot = new();
    private readonly string[] _nextReturnedBarcode = { string.Empty, string.Empty };
    private bool _shouldScanBarcode;
    private int _scanningPlateAddressIndex;

    public KeyenceBL600SimulationScanner(BarcodeScannerSettings settings)
    {
        Settings = settings;
        // The path is relative, so it resolves against the process's current working directory.
        _simBarcodeScanResultFile = $"Config{Path.DirectorySeparatorChar}BarcodeScanner{Path.DirectorySeparatorChar}SimBarcodeScan.txt";
    }

    public event OneValueEventHandler<string>? BarcodeScanned;

    public BarcodeScannerSettings Settings { get; }

    public void Connect()
    {
        lock (_syncRoot)
        {
            // do nothing
        }
    }

    public void Disconnect()
    {
        lock (_syncRoot)
        {
            //do nothing
        }
    }

    public string[] GetScanResult(int maxReadCount = 8)
    {
        lock (_syncRoot)
        {
            // maxReadCount is ignored, and the field itself is returned, so a later StartScan
            // changes the contents a caller already holds.
            return _nextReturnedBarcode;
        }
    }

    public string GetStatus()
    {
        return "OK, simulated device, source: " + _simBarcodeScanResultFile;
    }

    public void Initialize()
    {
        Connect();
    }

    public void SetShouldScanBarcode(bool shouldScanBarcode)
    {
        _shouldScanBarcode = shouldScanBarcode;
    }

    public void SetSlotToScan(int slot)
    {
        // Each slot covers two list entries, so slot 3 starts at index 6.
        _scanningPlateAddressIndex = slot * EXPECTED_BARCODE_PER_SCAN;
    }

    public void Shutdown()
    {
        Disconnect();
    }

    public bool StartScan()
    {
        lock (_syncRoot)
        {
            _scannedBarcode.Clear();
            _scannedBarcode.AddRange(ReadFakeBarcodesFromFile());

            // With an empty or absent file, the slots keep whatever the previous scan left in
            // them.
            if (_scannedBarcode.Count == 0)
            {
                return true;
            }

            for (var i = 0; i < EXPECTED_BARCODE_PER_SCAN; i++)
            {
                // Modulo brings a large start index back inside the list: with four barcodes and
                // index 6, reading starts at entry 2, returns entries 2 and 3, then the index
                // wraps to 0.
                _scanningPlateAddressIndex %= _scannedBarcode.Count;
                var returnedBarcode = _scannedBarcode[_scanningPlateAddressIndex];
                _scanningPlateAddressIndex++;

                _nextReturnedBarcode[i] = _shouldScanBarcode ? returnedBarcode : null;
                if (_scanningPlateAddressIndex == _scannedBarcode.Count)
                {
                    _scanningPlateAddressIndex = 0;
                }

                if (_shouldScanBarcode)
                {
                    BarcodeScanned?.Invoke(this, returnedBarcode);
                }
            }
        }

        return true;
    }

    public bool StopScan()
    {
        lock (_syncRoot)
        {
            //do nothing
        }

        return true;
    }

    private IReadOnlyList<string> ReadFakeBarcodesFromFile()
    {
        if (!File.Exists(_simBarcodeScanResultFile))
        {
            return Array.Empty<string>();
        }

        var plateAddresses = File.ReadAllLines(_simBarcodeScanResultFile);
        // A line may hold several barcodes separated by ';'. All lines become one list in file
        // order, and empty pieces, such as after a trailing ';', stay as entries.
        return plateAddresses.SelectMany(x => x.Split(';')).ToList();
    }
}
