using System.Threading.Tasks;
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Gripper (grip axis) calibration of the hand: home before calibrating, try and save the activated position.
/// </summary>
public interface IHandGripperCalibrationService
{
    ServiceResponseCode PrepareHandToCalibration(bool doUngrip);

    Task<ServiceResponseCode> GripAsync(double activatedPosition);

    ServiceResponseCode SaveActivatedPosition(double activatedPosition, out string? fileName, out string? fileContent);

    string GetHandModuleName();
}
