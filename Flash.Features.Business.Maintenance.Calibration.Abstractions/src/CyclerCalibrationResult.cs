/*
 * Holds one cycler calibration outcome: an array of maintenance outputs, plus optional cartridge
 * and cycler serial numbers.
 */
namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models
{
    public class CyclerCalibrationResult
    {
        public CyclerMaintenanceOutput[] MaintenanceOutputs { get; set; }
        public string? CartridgeSerialNumber { get; set; }

        public string? CyclerSerialNumber { get; set; }
    }
}
