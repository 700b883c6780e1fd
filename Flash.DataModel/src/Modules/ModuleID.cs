namespace Flash.DataModel.Modules;

/// <summary>
/// Module IDs the settings give the two drawers (Drawer0.json, Drawer1.json): 0 is scanned in the left region.
/// </summary>
public enum ModuleID
{
    DrawerLeft = 0,
    DrawerRight = 1
}
