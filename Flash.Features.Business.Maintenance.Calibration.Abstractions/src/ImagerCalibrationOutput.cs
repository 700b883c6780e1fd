/*
 * Carries one imager calibration file as an optional name and string content pair.
 */
namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models
{
    public class ImagerCalibrationOutput
    {
        public string? FileName { get; set; }
        public string? Content { get; set; }
    }
}
