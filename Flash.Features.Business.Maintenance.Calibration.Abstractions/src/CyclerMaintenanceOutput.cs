/*
 * Data shapes for cycler maintenance results, where each output groups per-type check values under
 * one temperature.
 */
namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models
{
    public class CyclerMaintenanceOutput
    {
        public CyclerMaintenanceTempOutput[] Values { get; set; }
        public double Temperature { get; set; }
    }

    public class CyclerMaintenanceTempOutput
    {
        /// <summary>
        /// These init-only properties fix a value once it is created, unlike the settable outer
        /// classes; Difference alone may stay null.
        /// </summary>
        public bool Passed { get; init; }
        public CyclerMaintenanceTempType TempType { get; init; }
        public double AllowedDeviation { get; init; }
        public double Measured { get; init; }
        public double? Difference { get; init; }
    }
}
