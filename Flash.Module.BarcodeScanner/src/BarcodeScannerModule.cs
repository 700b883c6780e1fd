/*
 * The barcode scanner module: one scanner built by the factory from the module's settings. A scan
 * starts the scanner, waits until it reports a barcode or the scan time is up, stops it and takes
 * what it read. An empty reading is reported by the return value, not as a module fault; a scanner
 * that throws faults the module through its state transition.
 */
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;

namespace Flash.Module.BarcodeScanner;

public class BarcodeScannerModule : ModuleBase<ModuleState>, IBarcodeScannerModule
{
    /// <summary>
    /// Longest wait for the scanner to report a barcode after a scan is started.
    /// </summary>
    private const int SCAN_TIMEOUT_MS = 2000;

    private readonly object _scanSync = new();

    public BarcodeScannerModule(BarcodeScannerModuleSettings settings, IBarcodeScannerFactory scannerFactory, ICSWLogger logger)
        : base(ModuleType.FlashBarcodeScannerModule, settings.ModuleID, logger)
    {
        Scanner = scannerFactory.Create(settings.ScannerSetting);
    }

    public IBarcodeScanner Scanner { get; }

    public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.HandBarcodeGenericError;

    protected override ModuleState StateAfterClearFault => ModuleState.Idle;

    protected override ModuleState StateOnFault => ModuleState.Faulted;

    public void Initialize()
    {
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted)
                       .Begin(ModuleState.Initializing)
                       .End(ModuleState.Idle)
                       .Execute(() =>
                                {
                                    try
                                    {
                                        Scanner.Initialize();
                                        _logger.LogInfo($"{Name}, scanner {Scanner} initialized: {Scanner.GetStatus()}");
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new ServiceResponseException(
                                            "Error occurred when initializing barcode scanner module",
                                            ServiceResponseCode.BarcodeScannerInitError,
                                            ex);
                                    }
                                });
    }

    public void ShutDown()
    {
        _logger.LogInfo($"{Name}, shutting down.");
        ChangeState(ModuleState.ShuttingDown);
        Scanner.Shutdown();
        ChangeState(ModuleState.Uninitialized);
    }

    /// <summary>
    /// A scanner that sees two plates at once reads the left one first (an empty entry where no plate
    /// was read); one that reads a single
    /// barcode gives it for either region. The tracker is not consulted: the scanner's reading alone
    /// is the result.
    /// </summary>
    public bool Scan(IBarcodesTracker barcodesTracker, out string barcode, ScanRegion region)
    {
        var scanned = Scan(out var barcodes);
        barcode = region == ScanRegion.Right && barcodes.Length > 1 ? barcodes[1] : barcodes.FirstOrDefault();

        return scanned && !string.IsNullOrEmpty(barcode);
    }

    public bool Scan(out string[] barcodes)
    {
        barcodes = StateTransition.Prerequisite
                                  .Except(ModuleState.Faulted, ModuleState.Uninitialized)
                                  .Begin(ModuleState.Busy)
                                  .End(ModuleState.Idle)
                                  .Execute(ScanOnce);

        if (!barcodes.Any(x => !string.IsNullOrEmpty(x)))
        {
            _logger.LogWarn($"{Name}, no barcode was read.");
            return false;
        }

        _logger.LogInfo($"{Name}, barcodes read: '{string.Join("|", barcodes)}'.");
        return true;
    }

    protected override void ClearDeviceFaults()
    {
        _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");
        Scanner.StopScan();
    }

    protected override DiagnosticInfo GetDiagnosticInfo()
    {
        return new BarcodeScannerModuleDiagnosticInfo
        {
            Identifier = Name,
            ScannerStatus = Scanner.GetStatus()
        };
    }

    protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo() => Array.Empty<DeviceBasicInfo>();

    private string[] ScanOnce()
    {
        lock (_scanSync)
        {
            using var barcodeReported = new ManualResetEventSlim(false);
            void OnBarcodeScanned(object sender, string value) => barcodeReported.Set();

            Scanner.BarcodeScanned += OnBarcodeScanned;
            try
            {
                if (!Scanner.StartScan())
                {
                    _logger.LogWarn($"{Name}, scanner {Scanner} refused to start a scan.");
                    return Array.Empty<string>();
                }

                barcodeReported.Wait(SCAN_TIMEOUT_MS);
                Scanner.StopScan();

                return Scanner.GetScanResult();
            }
            finally
            {
                Scanner.BarcodeScanned -= OnBarcodeScanned;
            }
        }
    }
}
