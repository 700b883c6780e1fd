/*
 * Keeps a fixed number of plate slots, addressed by index, where each slot holds a plate sequencer
 * or is empty (null). Callers place, read and clear plates by slot index, and can find a plate by
 * barcode or find a running plate by priority. Counts and searches treat empty slots as holding no
 * plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Features.Business.PlateProcessing.Core.PlateSequencer;

namespace Flash.Features.Business.PlateProcessing.Core.TaskSequencer;

internal sealed class PlateSequencersContainer
{
    private readonly PlateSequencer.PlateSequencer[] _plateSequencers;

    public PlateSequencersContainer(int slotCount)
    {
        if (slotCount < 1)
            throw new ArgumentOutOfRangeException(nameof(slotCount));

        // A new array holds only nulls, so every slot starts empty.
        _plateSequencers = new PlateSequencer.PlateSequencer[slotCount];
    }

    public int SlotCount => _plateSequencers.Length;

    /// <summary>
    /// Empty slots count as not running, so they never add to the total.
    /// </summary>
    public int RunningPlatesCount => _plateSequencers.Count(x => x?.IsRunning() ?? false);

    /// <summary>
    /// Overwrites whatever the slot held without checking it, and an index outside 0 to SlotCount-1
    /// throws.
    /// </summary>
    public void SetPlate(int plateIndex, PlateSequencer.PlateSequencer plateSequencer) =>
        _plateSequencers[plateIndex] = plateSequencer;

    public PlateSequencer.PlateSequencer GetPlate(int plateIndex) => _plateSequencers[plateIndex];

    public void RemovePlate(int plateIndex) => _plateSequencers[plateIndex] = null;

    public bool IsPlatePresent(int plateIndex) => _plateSequencers[plateIndex] != null;

    public PlateSequencer.PlateSequencer FindPlateByBarcode(string barcode) =>
        _plateSequencers.FirstOrDefault(x => x?.PlateInfo.Barcode == barcode);

    public PlateSequencer.PlateSequencer FindRunningPlateByPriority(int priority) =>
        _plateSequencers.FirstOrDefault(x => x?.IsRunning() == true && x.PlateInfo.Priority == priority);

    public IEnumerable<PlateSequencer.PlateSequencer> EnumerateAllSlots()
    {
        // Empty slots come back as null entries, so positions still line up with slot indices.
        return _plateSequencers;
    }

    public IEnumerable<PlateSequencer.PlateSequencer> EnumerateSlotsWithPlates()
    {
        return _plateSequencers.Where(x => x != null);
    }
}
