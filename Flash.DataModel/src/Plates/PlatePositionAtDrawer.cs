/*
 * A plate position inside a drawer: the drawer module from the base class plus the slot number,
 * printed as "Module: name, Slot: n".
 */
using Flash.DataModel.Modules;

namespace Flash.DataModel.Plates;

public sealed class PlatePositionAtDrawer : PlatePosition
{
    public PlatePositionAtDrawer(IModule drawerModule, int drawerSlot)
        : base(drawerModule)
    {
        DrawerSlot = drawerSlot;
    }

    public int DrawerSlot { get; }

    public override string ToString()
    {
        return $"Module: {Module.Name}, Slot: {DrawerSlot}";
    }
}
