using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Roll calibration of the primer roller.
/// </summary>
public interface IPrimerRollCalibrationService
{
    ServiceResponseCode StartCalibration();

    RollCalibrationState GetCurrentCalibrationState();

    string GetPrimerModuleName();

    ServiceResponseCode SaveCalibration(out string fileName, out string content);

    ServiceResponseCode CancelCalibration();
}
