using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

/// <summary>
/// Tests one Suite address: the one in use, or a new one about to be set.
/// </summary>
public interface ISuiteEndpointTestService
{
    Task<ConnectionCheckResult> TestConnectionAsync(bool removeMasterUrl, CancellationToken cancellationToken);
}
