using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Evaluates a finished thermocycler maintenance run against the calibration limits.
/// </summary>
public interface IThermocyclerCalibrationOutputService
{
    CyclerMaintenanceOutput[] Calculate(CyclerMaintenanceCompletedEventArgs maintenanceResult);
}
