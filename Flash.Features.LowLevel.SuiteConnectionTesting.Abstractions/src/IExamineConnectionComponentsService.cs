using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.DataModel.Suite;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

/// <summary>
/// Reaches a Suite address without a token and judges a Suite test answer (reached, compatible).
/// </summary>
public interface IExamineConnectionComponentsService
{
    Task<TestConnectionResult> TestWithoutAuthorizationAsync(SuiteConnectionSettings settings, CancellationToken cancellationToken);
    ConnectionCheckResult Evaluate(TestConnectionResult testConnectionResult);
}
