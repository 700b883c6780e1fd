using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SensorCheck;

/// <summary>
/// Repeats the presence-sensor check with a plate a given number of times.
/// </summary>
public interface ISensorCheckService
{
    ServiceResponseCode StartSensorCheck(int totalIterations);
}
