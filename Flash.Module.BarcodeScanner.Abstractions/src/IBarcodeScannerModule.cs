using Flash.DataModel.Modules;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Module.BarcodeScanner.Abstractions;

/// <summary>
/// The module that reads plate barcodes with the scanner its settings choose.
/// </summary>
public interface IBarcodeScannerModule : IModule<ModuleState>
{
    IBarcodeScanner Scanner { get; }

    /// <summary>
    /// The command using the module, or null while it is free.
    /// </summary>
    ICommand BookedBy { get; set; }

    void Initialize();

    void ShutDown();

    /// <summary>
    /// Scans once and gives the barcode of the plate in the region; false when none was read.
    /// </summary>
    bool Scan(IBarcodesTracker barcodesTracker, out string barcode, ScanRegion region);

    /// <summary>
    /// Scans once and gives every barcode read; false when none was read.
    /// </summary>
    bool Scan(out string[] barcodes);
}
