namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

public interface ISuiteConnectionStatusService
{
    bool IsConnected { get; }
}
