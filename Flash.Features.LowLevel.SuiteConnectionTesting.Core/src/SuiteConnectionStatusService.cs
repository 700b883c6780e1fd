/*
 * Reports whether the suite is connected by taking a fresh locked read of the injected status
 * object on every call.
 */
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core;

public class SuiteConnectionStatusService : ISuiteConnectionStatusService
{
    private readonly SuiteConnectionStatus _status;

    public SuiteConnectionStatusService(SuiteConnectionStatus status)
    {
        _status = status;
    }

    public bool IsConnected => _status.IsSuiteConnected;
}
