using Flash.Common.ServiceResponse;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;

/// <summary>
/// Brings plates left in the hand or in other modules back to free drawer slots.
/// </summary>
public interface IPlateReturn
{
    ServiceResponseCode ReturnAbandonedPlatesToStorage();

    ServiceResponseCode ReturnPlatesToStorage();
}
