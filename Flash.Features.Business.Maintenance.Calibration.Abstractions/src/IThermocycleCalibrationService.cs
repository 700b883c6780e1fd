using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Thermocycler calibration and adjustment with the calibration plate.
/// </summary>
public interface IThermocycleCalibrationService
{
    Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName);

    Task<ServiceResponseCode> PrepareRetry(string moduleName);

    Task<ServiceResponseCode> MoveCyclerCalibrationPlateToDrawerAsync(string moduleName);

    Task<(ServiceResponseCode, CyclerCalibrationResult?)> StartThermoCalibrationAsync(string moduleName);

    Task<ServiceResponseCode> StartThermoAdjustmentAsync(string moduleName);

    Task<ServiceResponseCode> CancelThermoCalibrationAsync();

    Task<ServiceResponseCode> UnClampCyclerAsync(string moduleName);
}
