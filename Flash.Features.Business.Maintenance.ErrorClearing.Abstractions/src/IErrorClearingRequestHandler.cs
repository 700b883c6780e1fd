using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;
using Flash.Module.Thermocycler;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;

/// <summary>
/// Clears the faults of the instrument's modules, with or without the restart some faults need.
/// </summary>
public interface IErrorClearingRequestHandler
{
    ErrorsClearingDto ClearAllModulesErrorsWithoutRestart();

    ErrorsClearingDto ClearAllModulesErrors();

    bool CanBeClearedWithoutRestart();

    ServiceResponseCode ClearThermocyclerCalibrationErrors(ITCModule thermocyclerModule, int waitTimeInSeconds = 10);
}
