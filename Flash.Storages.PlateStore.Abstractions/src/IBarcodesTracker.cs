using Flash.DataModel.Plates;

namespace Flash.Storages.PlateStore.Abstractions;

/// <summary>
/// Tracks the barcodes in the drawer slots and the plates reported in the modules.
/// </summary>
public interface IBarcodesTracker
{
    string? GetPlateBarcodeAt(int drawerId, int drawerSlot);

    PlatePositionAtDrawer? SearchBarcodeInDrawer(string barcode);

    void SetPlateBarcodeAt(int drawerId, int drawerSlot, string barcode);

    void ReportPlatePosition(string moduleName, IPlateInfo plateInfo);

    bool IsPlateInTcModule(string barcode);

    IPlateInfo? GetPlateInfo(string moduleName);

    void PlateLeftModule(string barcode);
}
