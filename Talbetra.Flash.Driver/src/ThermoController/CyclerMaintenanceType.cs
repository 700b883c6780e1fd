namespace Talbetra.Flash.Driver.ThermoController;

public enum CyclerMaintenanceType
{
    Adjustment,
    Calibration,
    ReadOutAdjustment,
    Quick,
    MAINTENANCE_TYPE_ADJUSTMENT,
    MAINTENANCE_TYPE_CALIBRATION,
    MAINTENANCE_TYPE_EVERYTHING,
}
