/*
 * Event data naming a slot index and its new status, raised by DrawerSlot.SetStatus only when the
 * status actually changes.
 */
using System;
using Flash.Common.ServiceResponse;

namespace Flash.Module.Drawer
{
    public class DrawerSlotStatusChanged : EventArgs
    {
        public DrawerSlotStatusChanged(int index, ServiceResponseCode status)
        {
            SlotIndex = index;
            Status = status;
        }

        public int SlotIndex { get; }
        public ServiceResponseCode Status { get; }
    }
}
