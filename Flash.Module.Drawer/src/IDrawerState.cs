/*
 * Drawer module state contract combining module state and debug info with slot count and per-slot
 * error codes. It also provides plate-detection change notifications, per-slot status lookup and
 * HMI LED control.
 */
using System;
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Module.Common;

namespace Flash.Module.Drawer
{
    public interface IDrawerState : IModule<DrawerModuleState>, IModuleWithDebugInfos
    {
        event EventHandler<DrawerPlateDetectionChangedEventArgs> DrawerSlotPlateDetectionChanged;

        IEnumerable<ServiceResponseCode> SlotsErrorCode { get; }
        int SlotCount { get; }

        ServiceResponseCode GetSlotStatus(int slot);
        void SetHmiLed(int slot, HmiLedEvent ledEvent);
    }
}
