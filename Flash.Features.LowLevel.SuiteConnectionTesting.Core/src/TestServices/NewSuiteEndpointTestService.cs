using Flash.DataModel.Suite;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.TestServices;

/// <summary>
/// Tests a Suite address not yet in use; no token is sent, as the instrument is not known there yet.
/// </summary>
internal class NewSuiteEndpointTestService : ISuiteEndpointTestService
{
    private readonly SuiteConnectionSettings _connectionSettings;
    private readonly IExamineConnectionComponentsService _examineConnection;

    public NewSuiteEndpointTestService(SuiteConnectionSettings connectionSettings, IExamineConnectionComponentsService examineConnection)
    {
        _connectionSettings = connectionSettings;
        _examineConnection = examineConnection;
    }

    public async Task<ConnectionCheckResult> TestConnectionAsync(bool removeMasterUrl, CancellationToken cancellationToken) =>
        _examineConnection.Evaluate(await _examineConnection.TestWithoutAuthorizationAsync(_connectionSettings, cancellationToken));
}
