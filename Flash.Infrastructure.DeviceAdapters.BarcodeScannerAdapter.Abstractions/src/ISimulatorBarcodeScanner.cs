namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;

/// <summary>
/// A simulated scanner told by the caller which drawer slot it faces and whether a plate is there.
/// </summary>
public interface ISimulatorBarcodeScanner
{
    void SetSlotToScan(int slot);

    void SetShouldScanBarcode(bool shouldScanBarcode);
}
