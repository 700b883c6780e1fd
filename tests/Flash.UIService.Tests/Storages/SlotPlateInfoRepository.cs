using Flash.DataModel.EventArguments;
using Flash.DataModel.Suite;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions.Models;

namespace Flash.UIService.Tests.Storages;

/// <summary>
/// Test stand-in for the plate repository of 011 (FlashPlateInfoRepository), which needs the instrument's
/// drawer modules: plates by (drawer, slot) in memory.
/// </summary>
internal class SlotPlateInfoRepository : IFlashPlateInfoRepository
{
    private readonly Dictionary<(int Drawer, int Slot), FlashPlateInfo> _slots = new();

    public FlashPlateInfo GetPlateInfoByBarcode(string barcode) => _slots.Values.FirstOrDefault(p => p?.Barcode == barcode);

    public FlashPlateInfo GetPlateInfoByUuid(string uuId) => _slots.Values.FirstOrDefault(p => p?.Uuid == uuId);

    public List<FlashPlateInfo> GetPlatesByDrawerId(int drawerId) =>
        _slots.Where(s => s.Key.Drawer == drawerId && s.Value != null).Select(s => s.Value).ToList();

    public FlashPlateInfo GetPlateInfoByLocalization(int drawerId, int slotIndex) => _slots.GetValueOrDefault((drawerId, slotIndex));

    public DrawerPosition GetPlateLocalizationByBarcode(string barcode) =>
        _slots.Where(s => s.Value?.Barcode == barcode).Select(s => new DrawerPosition(s.Key.Drawer, s.Key.Slot)).FirstOrDefault();

    public IEnumerable<FlashPlateInfoUpdateData> GetAllPlateInfosWithLocalization() =>
        _slots.Select(s => new FlashPlateInfoUpdateData { DrawerId = s.Key.Drawer, SlotIndex = s.Key.Slot, FlashPlateInfo = s.Value });

    public void ClearPlateInfoByLocalization(int drawerId, int slotIndex) => _slots[(drawerId, slotIndex)] = null;

    public void UpdatePlateInfoByBarcode(string barcode, FlashPlateInfo newPlateInfo)
    {
        var position = GetPlateLocalizationByBarcode(barcode);
        if (position is not null) _slots[(position.DrawerId, position.SlotNo)] = newPlateInfo;
    }

    public void UpdatePlateInfoByLocalization(int drawerId, int slotIndex, FlashPlateInfo newPlateInfo) =>
        _slots[(drawerId, slotIndex)] = newPlateInfo;
}
