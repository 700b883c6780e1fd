using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Filling calibration of the primer roller.
/// </summary>
public interface IPrimerFillingCalibrationService
{
    ServiceResponseCode StartCalibration();

    FillingCalibrationState GetCurrentCalibrationState();

    string GetPrimerModuleName();

    ServiceResponseCode SaveCalibration(out string? fileName, out string? content);

    ServiceResponseCode CancelCalibration();
}
