namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

/// <summary>
/// One round of the connection sustainer: tests the Suite and acts on a change of the connection state.
/// </summary>
public interface ISuiteConnectionWorkerService
{
    Task DoTest(CancellationToken cancellationToken);
}
