/*
 * Event data for a finished cycler maintenance run: the maintenance type, the calibration
 * temperature result, one result per zone and the process ID, all set by the constructor.
 */
using System;
using InstrumentInterface;

namespace Talbetra.Flash.Driver.ThermoController
{
    public class CyclerMaintenanceCompletedEventArgs : EventArgs
    {
        public CyclerMaintenanceCompletedEventArgs(CyclerMaintenanceType type, CyclerMaintenanceResult calibrationTemperature,
            CyclerMaintenanceResult[] zones, CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID processID)
        {
            ProcessID = processID;
            Type = type;
            CalibrationTemperature = calibrationTemperature;
            Zones = zones;
        }

        public CyclerMaintenanceResult CalibrationTemperature { get; }
        /// <summary>
        /// The constructor stores the caller's array as given, so later changes to that array show
        /// through here.
        /// </summary>
        public CyclerMaintenanceResult[] Zones { get; }
        public CyclerMaintenanceType Type { get; }
        
        /// <summary>
        /// Unlike the other properties, ProcessID can be reassigned after construction.
        /// </summary>
        public CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID ProcessID { get; set; }
    }
}
