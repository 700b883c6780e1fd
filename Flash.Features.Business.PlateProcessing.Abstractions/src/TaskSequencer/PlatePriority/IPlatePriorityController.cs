using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;

/// <summary>
/// Moves a running plate up or down the run order (priority 0 runs first).
/// </summary>
public interface IPlatePriorityController
{
    ServiceResponseCode IncreasePriority(string plateBarcode);

    ServiceResponseCode DecreasePriority(string plateBarcode);
}
