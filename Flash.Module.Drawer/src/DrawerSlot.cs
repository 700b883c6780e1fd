/*
 * Represents one drawer slot. The constructor checks that its plate sensor, sealing sensor and HMI
 * LED all report the same slot index. It then tracks plate presence and an error status for that
 * slot. ReadCurrentToFSensorValue feeds time-of-flight readings from PlateSensor into a per-slot
 * PlateDistanceMeasurements. The first reading after a clear becomes the baseline and later
 * readings become the current value. PerformPlateInSlotCheck compares the two against the sensor's
 * threshold and raises PlatePresenceChanged when presence flips. Sensor errors are routed into
 * SetStatus, which raises DrawerSlotStatusChanged only on an actual change.
 */
using System;
using Flash.Common.ServiceResponse;
using Flash.Module.Drawer.Interfaces;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Sensor;


namespace Flash.Module.Drawer
{
    public class DrawerSlot: IDrawerSlot
    {
        private readonly ICSWLogger _logger;

        public event EventHandler<DrawerPlateDetectionChangedEventArgs> PlatePresenceChanged;
        public event EventHandler<DrawerSlotStatusChanged> DrawerSlotStatusChanged;

        public DrawerSlot(int drawerId, int slotIndex,
                          DrawerSlotSensor plateSensor,
                          DrawerSlotSensor sealingSensor,
                          DrawerLEDIndicator hmiLed,
                          ICSWLogger logger)
        {
            if (plateSensor == null)
                throw new ArgumentNullException(nameof(plateSensor));

            if (sealingSensor == null)
                throw new ArgumentNullException(nameof(sealingSensor));

            if (hmiLed == null)
                throw new ArgumentNullException(nameof(hmiLed));

            // Each part must belong to this slot; a sensor wired to another slot would make this
            // slot report the wrong plate and status.
            if (plateSensor.Slot != slotIndex)
                throw new ArgumentException(
                    $"Plate sensor index mismatch (actual: {plateSensor.Slot}, expected: {slotIndex})");

            if (sealingSensor.Slot != slotIndex)
                throw new ArgumentException(
                    $"Sealing sensor index mismatch (actual: {sealingSensor.Slot}, expected: {slotIndex})");

            if (hmiLed.Slot != slotIndex)
                throw new ArgumentException(
                    $"HMI LED index mismatch (actual: {hmiLed.Slot}, expected: {slotIndex})");

            _logger = logger;

            SlotIndex = slotIndex;
            DrawerId = drawerId;
            PlateSensor = plateSensor;
            SealingSensor = sealingSensor;
            HmiLed = hmiLed;

            // Both sensors report errors into this slot's status, so a failure in either puts the
            // slot into an error state.
            PlateSensor.ErrorOccurred += SensorErrorOccurred;
            SealingSensor.ErrorOccurred += SensorErrorOccurred;

            PlateDistanceMeasurements = new PlateDistanceMeasurements(DrawerId, SlotIndex, _logger);
        }

        public bool IsPlatePresentInSlot { get; set; }

        public DrawerLEDIndicator HmiLed { get; }
        public DrawerSlotSensor PlateSensor { get; }
        public DrawerSlotSensor SealingSensor { get; }
        public int SlotIndex { get; }
        public int DrawerId { get; }
        public PlateDistanceMeasurements PlateDistanceMeasurements { get; set; }

        public ServiceResponseCode Status { get; private set; }

        public override string ToString()
        {
            return $"[{SlotIndex}] Has Plate: {IsPlatePresentInSlot}, Status: {Status}";
        }

        /// <summary>
        /// Nulls both baseline and current value, so the next reading after this becomes the new
        /// baseline.
        /// </summary>
        public void ClearToFSensorValue()
        {
            PlateDistanceMeasurements.ClearValues();
        }

        /// <summary>  
        /// Check if plate present in specific slot. Sets "isPlatePresentInSlot" field
        /// </summary>  
        public bool? PerformPlateInSlotCheck()
        {
            // With threshold 5 and baseline 100, a current reading of 93 (at most 95) means a
            // plate arrived, 106 (at least 105) means it left, and 102 means no change.
            var isPlateDetectionChanged = PlateDistanceMeasurements.CalculatePlateChange(PlateSensor.ToFThreshold,
                                                                                         out var isPlatePresent);
            // Null means a baseline or current reading is still missing, so presence cannot be
            // judged yet.
            if (!isPlateDetectionChanged.HasValue) return null;
            if (isPlateDetectionChanged.Value)
            {
                SealingSensor.IsDetected();
                // Presence is updated only on a detected change; a false result leaves the
                // previous value in place.
                IsPlatePresentInSlot = isPlatePresent;
                var args = new DrawerPlateDetectionChangedEventArgs(SlotIndex, isPlatePresent);
                _logger.LogDebug($"{args}");
                PlatePresenceChanged?.Invoke(this, args);
            }
            return isPlateDetectionChanged.Value;
        }

        public void ReadCurrentToFSensorValue()
        {
            PlateDistanceMeasurements.SetValue(PlateSensor.GetCurrentReadingValue());
        }

        public void SetStatus(ServiceResponseCode status)
        {
            // Setting the same status again raises no event, so subscribers see transitions only.
            if (Status == status) return;

            Status = status;
            DrawerSlotStatusChanged?.Invoke(this, new DrawerSlotStatusChanged(SlotIndex, status));
        }

        private void SensorErrorOccurred(object sender, ServiceResponseCode e)
        {
            SetStatus(e);
        }
    }
}
