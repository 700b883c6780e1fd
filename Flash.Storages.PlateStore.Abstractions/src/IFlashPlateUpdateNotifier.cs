using Flash.DataModel.Suite;

namespace Flash.Storages.PlateStore.Abstractions;

/// <summary>
/// Writes plate changes to the plate repository and tells the UI about them.
/// </summary>
public interface IFlashPlateUpdateNotifier
{
    Task NotifyClearPlateAt(int drawerId, int slotIndex);

    Task NotifyUpdatePlateByBarcode(string barcode, FlashPlateInfo? plateInfo);

    Task NotifyUpdatePlateAt(int drawerId, int slotIndex, FlashPlateInfo? plateInfo);

    void NotifyUpdatePlatesTimeEstimations(IEnumerable<FlashPlateInfo?> plateInfoList);
}
