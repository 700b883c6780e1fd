using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.InternalReporting.Abstractions;

/// <summary>
/// Collects the instrument's current error notifications (plates, modules, image transfer, disk).
/// </summary>
public interface IFlashErrorNotification
{
    IEnumerable<IServiceResponse> GetErrorNotification();
}
