/*
 * Holds the plate details for each drawer slot: one list per drawer, keyed by drawer ID and
 * guarded by a single lock. Barcode and UUID searches and the position mapping all go through
 * GetAllPlates. For one instrument type, read from cached settings at construction, it joins the
 * first drawer's list with the last drawer's; for any other type it uses the first drawer alone.
 * Flat indexes 0 to 3 map to the first key's slots, and indexes 4 onward map to the last key's
 * slots minus 4. Update by barcode runs the position search inside the same lock, which works
 * because C# locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Instrument;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Suite;
using Flash.Module.Drawer;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions.Models;

namespace Flash.Storages.PlateStore.Core;

/// <inheritdoc />
public class FlashPlateInfoRepository : IFlashPlateInfoRepository
{
    private readonly InstrumentType _instrumentType;

    internal readonly Dictionary<int, List<FlashPlateInfo?>> _plates;

    private readonly object _lock = new();

    /// <summary>
    /// Constructor
    /// </summary>
    public FlashPlateInfoRepository(IHardwareInfo hardwareInfo, ICacheService cacheService)
    {
        // Read once, so a later settings change does not alter which drawers the searches cover.
        _instrumentType = cacheService.GetInstrumentSettingsJson().Type;

        _plates = new Dictionary<int, List<FlashPlateInfo?>>();

        foreach (var drawerModule in hardwareInfo.DrawerModules)
        {
            // Every slot starts null (empty); a duplicate drawer ID makes Add throw.
            _plates.Add(drawerModule.ID, Enumerable.Repeat((FlashPlateInfo?)null, drawerModule.SlotCount).ToList());
        }
    }

    /// <inheritdoc />
    public FlashPlateInfo? GetPlateInfoByBarcode(string barcode)
    {
        lock (_lock)
        {
            return GetPlateInfoBy(x => x.Barcode == barcode);
        }
    }

    /// <inheritdoc />
    public FlashPlateInfo? GetPlateInfoByUuid(string uuId)
    {
        lock (_lock)
        {
            return GetPlateInfoBy(x => x.Uuid == uuId);
        }
    }

    /// <inheritdoc />
    public List<FlashPlateInfo> GetPlatesByDrawerId(int drawerId)
    {
        lock (_lock)
        {
            // Null slots are dropped, so positions in the returned list are not slot indexes; an
            // unknown drawerId throws KeyNotFoundException.
            return _plates[drawerId].Where(x => x != null).ToList()!;
        }
    }

    /// <inheritdoc />
    public FlashPlateInfo? GetPlateInfoByLocalization(int drawerId, int slotIndex)
    {
        lock (_lock)
        {
            return _plates[drawerId][slotIndex];
        }
    }

    /// <inheritdoc />
    public DrawerPosition? GetPlateLocalizationByBarcode(string barcode)
    {
        lock (_lock)
        {
            var searchIndex = GetAllPlates().FindIndex(x => x is not null && x.Barcode == barcode);

            if (searchIndex == -1)
            {
                return null;
            }

            // For example, flat index 5 gives the last key and slot 1, while index 2 gives the
            // first key and slot 2.
            var drawerId = searchIndex < 4 ? _plates.Keys.First() : _plates.Keys.Last();
            var slotNo = searchIndex < 4 ? searchIndex : searchIndex - 4;

            return new DrawerPosition(drawerId, slotNo);
        }
    }

    /// <inheritdoc />
    public IEnumerable<FlashPlateInfoUpdateData> GetAllPlateInfosWithLocalization()
    {
        var info = new List<FlashPlateInfoUpdateData>();

        lock (_lock)
        {
            var plates = GetAllPlates();

            for (var i = 0; i < plates.Count; i++)
            {
                // Empty slots are included with a null FlashPlateInfo, so the caller gets one
                // entry per searched slot.
                info.Add(new FlashPlateInfoUpdateData()
                {
                    DrawerId = i < 4 ? _plates.Keys.First() : _plates.Keys.Last(),
                    SlotIndex = i < 4 ? i : i - 4,
                    FlashPlateInfo = plates[i]
                });
            }
        }

        return info;
    }

    /// <inheritdoc />
    public void ClearPlateInfoByLocalization(int drawerId, int slotIndex)
    {
        lock (_lock)
        {
            _plates[drawerId][slotIndex] = null;
        }
    }

    /// <inheritdoc />
    public void UpdatePlateInfoByBarcode(string barcode, FlashPlateInfo? newPlateInfo)
    {
        lock (_lock)
        {
            // The same thread may take _lock again, so this nested search runs inside the update
            // without deadlock; an unknown barcode leaves everything unchanged.
            var position = GetPlateLocalizationByBarcode(barcode);

            if (position is null)
            {
                return;
            }

            _plates[position.DrawerId][position.SlotNo] = newPlateInfo;
        }
    }

    /// <inheritdoc />
    public void UpdatePlateInfoByLocalization(int drawerId, int slotIndex, FlashPlateInfo? newPlateInfo)
    {
        lock (_lock)
        {
            _plates[drawerId][slotIndex] = newPlateInfo;
        }
    }

    private List<FlashPlateInfo?> GetAllPlates()
    {
        var first = _plates.First().Value;
        // For other instrument types only the first drawer's list is searched or mapped.
        var second = _instrumentType == InstrumentType.TrakmaxFlash ? _plates.Last().Value : Enumerable.Empty<FlashPlateInfo>();
        return first.Concat(second).ToList();
    }

    private FlashPlateInfo? GetPlateInfoBy(Func<FlashPlateInfo, bool> predicate)
    {
        // Nulls are filtered out before the predicate runs, so it never sees an empty slot; the
        // first match in flat order wins.
        return GetAllPlates().Where(x => x is not null).FirstOrDefault(predicate!);
    }
}
