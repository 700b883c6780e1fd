namespace Flash.Storages.PlateStore.Abstractions.Models;

/// <summary>
/// A drawer slot: the drawer's ID and the slot number in it.
/// </summary>
public record DrawerPosition(int DrawerId, int SlotNo);
