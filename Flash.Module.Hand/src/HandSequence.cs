#pragma warning disable 1591

namespace Flash.Module.Hand
{
    public enum HandSequence
    {
        Home,
        Escape,
        /// <summary>
        /// Drawer and slot numbers in these names start at 1, while the module IDs and slot indexes
        /// they are built from start at 0.
        /// </summary>
        ScanDrawer1Slot1,
        ScanDrawer1Slot2,
        ScanDrawer1Slot3,
        ScanDrawer1Slot4,
        ScanDrawer2Slot1,
        ScanDrawer2Slot2,
        ScanDrawer2Slot3,
        ScanDrawer2Slot4,
        StoreToDrawer1Slot1,
        StoreToDrawer1Slot2,
        StoreToDrawer1Slot3,
        StoreToDrawer1Slot4,
        StoreToDrawer2Slot1,
        StoreToDrawer2Slot2,
        StoreToDrawer2Slot3,
        StoreToDrawer2Slot4,
        RetrieveFromDrawer1Slot1,
        RetrieveFromDrawer1Slot2,
        RetrieveFromDrawer1Slot3,
        RetrieveFromDrawer1Slot4,
        RetrieveFromDrawer2Slot1,
        RetrieveFromDrawer2Slot2,
        RetrieveFromDrawer2Slot3,
        RetrieveFromDrawer2Slot4,
        StoreToImager,
        StoreToPrimerRoller,
        StoreToCycler1,
        StoreToCycler2,
        RetrieveFromImager,
        RetrieveFromPrimerRoller,
        RetrieveFromCycler1,
        RetrieveFromCycler2,
        SecureForTransport
    }
}
