/*
 * Reports a slot index and its new plate presence; ToString gives a single line that DrawerModule
 * writes to its log.
 */
namespace Flash.Module.Drawer
{
    public class DrawerPlateDetectionChangedEventArgs
    {
        public DrawerPlateDetectionChangedEventArgs(int slot, bool platePresent)
        {
            Slot = slot;
            PlatePresent = platePresent;
        }

        public bool PlatePresent { get; }

        public int Slot { get; }

        public override string ToString() => $"PlateDetectionChanged, slot={Slot} plate_present={PlatePresent}";
    }
}
