/*
 * Contract for a single drawer slot, implemented by DrawerSlot, exposing its sensors, LED, index,
 * plate presence and status. It also declares the calls that feed, compare and clear
 * time-of-flight readings and set status.
 */
using System;
using Flash.Common.ServiceResponse;

namespace Flash.Module.Drawer.Interfaces
{
    public interface IDrawerSlot
    {
        event EventHandler<DrawerPlateDetectionChangedEventArgs> PlatePresenceChanged;
        event EventHandler<DrawerSlotStatusChanged> DrawerSlotStatusChanged;

        /// <summary>
        /// Settable, so callers can overwrite presence directly without running a sensor check.
        /// </summary>
        bool IsPlatePresentInSlot { get; set; }
        DrawerLEDIndicator HmiLed { get; }
        DrawerSlotSensor PlateSensor { get; }
        DrawerSlotSensor SealingSensor { get; }
        int SlotIndex { get; }
        ServiceResponseCode Status { get; }

        void ClearToFSensorValue();

        /// <summary>
        /// Check if plate present in specific slot. Sets "isPlatePresentInSlot" field
        /// </summary>
        bool? PerformPlateInSlotCheck();

        void ReadCurrentToFSensorValue();

        void SetStatus(ServiceResponseCode status);
    }
}
