/*
 * Two flags: whether the drawer is occupied and whether recovery failed.
 */
namespace Flash.DataModel.Service;

public class RecoveryStateData
{
    public bool DrawerOccupied { get; set; }
    public bool RecoveryFailed { get; set; }
}
