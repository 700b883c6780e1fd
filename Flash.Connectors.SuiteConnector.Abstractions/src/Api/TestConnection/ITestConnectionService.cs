/*
 * Two cancellable connection tests against the suite, one sending authorisation and one without,
 * both returning a TestConnectionResult.
 */
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection
{
    public interface ITestConnectionService
    {
        Task<TestConnectionResult> TestConnectionWithAuthorizationAsync(SuiteConnectionSettings testConnectionSettings, CancellationToken ct);

        Task<TestConnectionResult> TestConnectionWithoutAuthorizationAsync(SuiteConnectionSettings testConnectionSettings, CancellationToken ct);
    }
}
