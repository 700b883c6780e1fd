using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.DataModel.Suite;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;
using Flash.NorvoLio.Client.Helpers;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.TestServices;

/// <summary>
/// Tests the Suite address in use, with the instrument's token.
/// </summary>
internal class CurrentSuiteEndpointTestService : ISuiteEndpointTestService
{
    private readonly SuiteConnectionSettings _connectionSettings;
    private readonly IExamineConnectionComponentsService _examineConnection;
    private readonly ITestConnectionService _testConnectionService;
    private readonly INorvoLioStatus _norvoLioStatus;
    private readonly ICSWLogger _logger;

    public CurrentSuiteEndpointTestService(SuiteConnectionSettings connectionSettings, IExamineConnectionComponentsService examineConnection,
        ITestConnectionService testConnectionService, INorvoLioStatus norvoLioStatus, ICSWLogger logger)
    {
        _connectionSettings = connectionSettings;
        _examineConnection = examineConnection;
        _testConnectionService = testConnectionService;
        _norvoLioStatus = norvoLioStatus;
        _logger = logger;
    }

    public async Task<ConnectionCheckResult> TestConnectionAsync(bool removeMasterUrl, CancellationToken cancellationToken)
    {
        var result = await _testConnectionService.TestConnectionWithAuthorizationAsync(_connectionSettings, cancellationToken);
        if (!_norvoLioStatus.IsMasterHealthy)
        {
            _logger.LogDebug($"Suite connection check while the NorvoLio master is not healthy: {result}");
        }

        return _examineConnection.Evaluate(result);
    }
}
