/*
 * Detection sensor tagged with the drawer slot index it belongs to. The second constructor also
 * sets a time-of-flight threshold; otherwise ToFThreshold stays 0. DrawerSlot uses that threshold
 * when comparing readings.
 */
using Flash.Driver.Sensor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Sensor;

namespace Flash.Module.Drawer
{
    public class DrawerSlotSensor : DetectionSensor
    {
        public DrawerSlotSensor(ISensorValueType<bool> sensor, int slot, ICSWLogger logger)
            : base(sensor, logger)
        {
            Slot = slot;
        }

        public DrawerSlotSensor(ISensorValueType<bool> sensor, int slot, double tofThreshold, ICSWLogger logger)
            : this(sensor, slot, logger)
        {
            ToFThreshold = tofThreshold;
        }

        public double ToFThreshold { get; }
        public int Slot { get; }
    }
}
