/*
 * Maps a plate source or target position to the HandSequence that moves the hand there. Primer
 * roller and imager or imaging targets map to fixed members. Cycler and drawer targets get their
 * member name built from the module ID and, for drawers, the slot index, each plus one, and parsed
 * with Enum.Parse. The public entry points switch on module type. Drawer positions are cast to
 * PlatePositionAtDrawer and sent to private overloads that build the drawer names.
 */
using System;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;

namespace Flash.Module.Hand
{
    internal static class PlatePositionToHandSequence
    {
        internal static HandSequence ToRetrieveSequence(this PlatePosition positionFrom)
        {
            HandSequence sequence;
            
            // Types with no case here throw InvalidOperationException, whose message includes the
            // position's string form.
            switch (positionFrom.Module.ModuleType)
            {
                case ModuleType.PrimerRoller:
                    sequence = HandSequence.RetrieveFromPrimerRoller;
                    break;

                case ModuleType.Imager:
                case ModuleType.Imaging:
                    sequence = HandSequence.RetrieveFromImager;
                    break;

                case ModuleType.Cycler:
                    // Cycler ID 0 gives "RetrieveFromCycler1" and ID 1 gives
                    // "RetrieveFromCycler2"; any other ID names no member, and Enum.Parse throws
                    // ArgumentException.
                    int cyclerModuleId = positionFrom.Module.ID + 1;
                    var sequenceName = $"RetrieveFromCycler{cyclerModuleId}";
                    sequence = (HandSequence) Enum.Parse(typeof(HandSequence), sequenceName);
                    break;

                case ModuleType.Drawer:
                    // The cast throws InvalidCastException if a drawer-typed position is not a
                    // PlatePositionAtDrawer; otherwise overload resolution picks the more specific
                    // private PlatePositionAtDrawer overload below instead of calling this method
                    // again.
                    PlatePositionAtDrawer positionFromDrawer = (PlatePositionAtDrawer)positionFrom;
                    sequence = positionFromDrawer.ToRetrieveSequence();
                    break;

                default:
                    throw new InvalidOperationException($"Conversion from '{positionFrom}' to hand sequence is not supported");
            }

            return sequence;
        }

        /// <summary>
        /// For drawer ID 1 and slot index 0, the name built is "ScanDrawer2Slot1". Only drawer IDs
        /// 0 to 1 and slot indexes 0 to 3 match a member; other values make FromString throw.
        /// </summary>
        internal static HandSequence ToScanSequence(this PlatePositionAtDrawer to)
        {
            int drawerModuleId = to.Module.ID;
            int drawerSlotId = to.DrawerSlot;

            return FromString($"ScanDrawer{drawerModuleId + 1}Slot{drawerSlotId + 1}");
        }

        internal static HandSequence ToStoreSequence(this PlatePosition positionTo)
        {
            HandSequence sequence;

            switch (positionTo.Module.ModuleType)
            {
                case ModuleType.PrimerRoller:
                    sequence = HandSequence.StoreToPrimerRoller;
                    break;

                case ModuleType.Imager:
                case ModuleType.Imaging:
                    sequence = HandSequence.StoreToImager;
                    break;

                case ModuleType.Cycler:
                    // Same mapping as the retrieve case, with ID 0 giving StoreToCycler1, but it
                    // goes through FromString instead of calling Enum.Parse directly.
                    int cyclerModuleId = positionTo.Module.ID;
                    sequence = FromString($"StoreToCycler{cyclerModuleId + 1}");
                    break;

                case ModuleType.Drawer:
                    PlatePositionAtDrawer positionToDrawer = (PlatePositionAtDrawer)positionTo;
                    sequence = positionToDrawer.ToStoreSequence();
                    break;

                default:
                    throw new InvalidOperationException($"Conversion from '{positionTo}' to hand sequence is not supported");
            }

            return sequence;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here, so the name must match a HandSequence member exactly,
        /// and a missing name throws ArgumentException.
        /// </summary>
        private static HandSequence FromString(string name)
        {
            return (HandSequence) Enum.Parse(typeof(HandSequence), name);
        }

        private static HandSequence ToRetrieveSequence(this PlatePositionAtDrawer from)
        {
            var drawerModuleId = from.Module.ID;
            var drawerSlotId = from.DrawerSlot;

            // For drawer ID 0 and slot 2, the name built is "RetrieveFromDrawer1Slot3".
            return FromString($"RetrieveFromDrawer{drawerModuleId + 1}Slot{drawerSlotId + 1}");
        }

        private static HandSequence ToStoreSequence(this PlatePositionAtDrawer from)
        {
            var drawerModuleId = from.Module.ID;
            var drawerSlotId = from.DrawerSlot;
            
            // For drawer ID 1 and slot 3, the name built is "StoreToDrawer2Slot4", the last drawer
            // member of the enum.
            return FromString($"StoreToDrawer{drawerModuleId + 1}Slot{drawerSlotId + 1}");
        }
    }
}
