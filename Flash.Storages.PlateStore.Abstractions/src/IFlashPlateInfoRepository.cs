using Flash.DataModel.EventArguments;
using Flash.DataModel.Suite;
using Flash.Storages.PlateStore.Abstractions.Models;

namespace Flash.Storages.PlateStore.Abstractions;

/// <summary>
/// The plate details held for each drawer slot.
/// </summary>
public interface IFlashPlateInfoRepository
{
    FlashPlateInfo? GetPlateInfoByBarcode(string barcode);

    FlashPlateInfo? GetPlateInfoByUuid(string uuId);

    List<FlashPlateInfo> GetPlatesByDrawerId(int drawerId);

    FlashPlateInfo? GetPlateInfoByLocalization(int drawerId, int slotIndex);

    DrawerPosition? GetPlateLocalizationByBarcode(string barcode);

    IEnumerable<FlashPlateInfoUpdateData> GetAllPlateInfosWithLocalization();

    void ClearPlateInfoByLocalization(int drawerId, int slotIndex);

    void UpdatePlateInfoByBarcode(string barcode, FlashPlateInfo? newPlateInfo);

    void UpdatePlateInfoByLocalization(int drawerId, int slotIndex, FlashPlateInfo? newPlateInfo);
}
