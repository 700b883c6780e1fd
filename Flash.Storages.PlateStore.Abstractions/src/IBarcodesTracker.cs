using Flash.DataModel.Plates;

namespace Flash.Storages.PlateStore.Abstractions;

/// <summary>
/// Where the plates are: the barcode in each drawer slot, and the plate last reported in each module.
/// </summary>
public interface IBarcodesTracker
{
    /// <summary>
    /// The barcode in a drawer slot, or null when none is known there.
    /// </summary>
    string? GetPlateBarcodeAt(int drawerId, int drawerSlot);

    /// <summary>
    /// The drawer slot holding the barcode, or null when no drawer holds it.
    /// </summary>
    PlatePositionAtDrawer? SearchBarcodeInDrawer(string barcode);

    void SetPlateBarcodeAt(int drawerId, int drawerSlot, string barcode);

    void ReportPlatePosition(string moduleName, IPlateInfo plateInfo);

    bool IsPlateInTcModule(string barcode);

    IPlateInfo? GetPlateInfo(string moduleName);

    /// <summary>
    /// Forgets every module report of the plate with this barcode.
    /// </summary>
    void PlateLeftModule(string barcode);
}
