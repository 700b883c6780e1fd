/*
 * Keeps two lock-guarded views of where plates are. One is a per-drawer array of barcodes, indexed
 * by the drawer's position in the instrument's drawer list and then by slot. The other is a map
 * from module name to the plate info last reported there. Slot writes and drawer searches use the
 * arrays, while module reports, the thermocycler check and plate removal use the map, and the two
 * views are never cross-checked. Every member takes the same lock, so callers on several threads
 * never see a half-done write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.DataModel.Plates;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Module.Drawer;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Storages.PlateStore.Core;

/// <inheritdoc />
public sealed class BarcodesTracker : IBarcodesTracker
{
    /// <summary>
    /// Keyed by module name, so one plate may be listed under several modules until PlateLeftModule
    /// removes every entry with its barcode.
    /// </summary>
    private readonly Dictionary<string, IPlateInfo> _modulesWithPlate = new();
    private readonly IDrawerModule[] _drawerModules;
    /// <summary>
    /// One array per drawer, sized by that drawer's SlotCount; a null entry marks an empty slot,
    /// and every slot starts null.
    /// </summary>
    private readonly string?[][] _slots;
    private readonly object _sync = new();

    /// <summary>
    /// Constructor
    /// </summary>
    public BarcodesTracker(IInstrumentModules instrumentModules)
    {
        _drawerModules = instrumentModules.Drawers;

        _slots = new string?[_drawerModules.Length][];

        for (var index = 0; index < _slots.Length; index++)
        {
            _slots[index] = new string?[_drawerModules[index].SlotCount];
        }
    }

    /// <inheritdoc />
    public string? GetPlateBarcodeAt(int drawerId, int drawerSlot)
    {
        lock (_sync)
        {
            // drawerId is used as an array index (the drawer's position in the list), not as a
            // module ID, so an out-of-range value throws.
            return _slots[drawerId][drawerSlot];
        }
    }

    /// <inheritdoc />
    public PlatePositionAtDrawer? SearchBarcodeInDrawer(string barcode)
    {
        lock (_sync)
        {
            for (var i = 0; i < _slots.Length; i++)
            {
                // Null slots compare unequal, so empty slots never match, and the first drawer in
                // array order wins: a barcode in drawer 0 slot 3 and in drawer 1 slot 0 yields
                // drawer 0, slot 3.
                var index = Array.FindIndex(_slots[i], barcode.Equals);

                if (index != -1)
                {
                    return new PlatePositionAtDrawer(_drawerModules[i], index);
                }
            }
        }

        // Null when no drawer holds the barcode.
        return default;
    }

    /// <inheritdoc />
    public void SetPlateBarcodeAt(int drawerId, int drawerSlot, string barcode)
    {
        lock (_sync)
        {
            _slots[drawerId][drawerSlot] = barcode;
        }
    }

    /// <inheritdoc />
    public void ReportPlatePosition(string moduleName, IPlateInfo plateInfo)
    {
        lock (_sync)
        {
            // A later report for the same module name replaces the earlier one.
            _modulesWithPlate[moduleName] = plateInfo;
        }
    }

    /// <inheritdoc />
    public bool IsPlateInTcModule(string barcode)
    {
        if (string.IsNullOrEmpty(barcode))
        {
            return false;
        }

        lock (_sync)
        {
            // The module name must contain "Thermocycler" with exact case, because string.Contains
            // compares ordinally.
            return _modulesWithPlate.Where(m => m.Value.Barcode == barcode)
                   .Any(m => m.Key.Contains("Thermocycler"));
        }
    }

    /// <inheritdoc />
    public IPlateInfo? GetPlateInfo(string moduleName)
    {
        lock (_sync)
        {
            return _modulesWithPlate.GetValueOrDefault(moduleName);
        }
    }

    /// <inheritdoc />
    public void PlateLeftModule(string barcode)
    {
        lock (_sync)
        {
            // Copied into a list first, because removing keys while enumerating the dictionary
            // would throw.
            var entriesWithBarcodeAndModuleName = _modulesWithPlate
                                                  .Where(m => m.Value.Barcode == barcode)
                                                  .ToList();

            foreach (var keyValuePair in entriesWithBarcodeAndModuleName)
            {
                _modulesWithPlate.Remove(keyValuePair.Key);
            }
        }
    }
}
