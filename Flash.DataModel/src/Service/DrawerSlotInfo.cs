/*
 * Wraps an optional slot index that is null until a caller sets it.
 */
namespace Flash.DataModel.Service;

public sealed class DrawerSlotInfo
{
    public DrawerSlotInfo()
    {
        SlotIndex = null;
    }

    public int? SlotIndex { get; set; }
}
