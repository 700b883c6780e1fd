using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// Repeats the presence-sensor check with a plate a given number of times.
/// </summary>
public interface ISensorCheckService
{
    ServiceResponseCode StartSensorCheck(int totalIterations);
}
