namespace Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

/// <summary>
/// Which figure of a thermocycler calibration a measured value checks.
/// </summary>
public enum CyclerMaintenanceTempType
{
    Accuracy,
    Homogeneity,
    DeviationStd,
    DeviationMax,
    DeviationMin
}
