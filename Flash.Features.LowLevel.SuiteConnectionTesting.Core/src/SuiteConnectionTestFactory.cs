/*
 * Decides which endpoint tester to build for a set of suite connection settings. If the settings'
 * URL equals the URL of the current suite configuration, the tester gets the full set of
 * collaborators: the component examiner, the connection test service, the NorvoLio status and the
 * logger. Any other URL gets a lighter tester that holds only the settings and the component
 * examiner. The second overload wraps a suite configuration into connection settings and makes the
 * same choice.
 */
using Flash.DataModel.Service;
using Flash.DataModel.Suite;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Core.TestServices;
using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.NorvoLio.Client.Helpers;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core;

internal  class SuiteConnectionTestFactory : ISuiteConnectionTestFactory
{
    private readonly ISoftwareSuiteConfiguration _suiteCurrentConfiguration;
    private readonly IExamineConnectionComponentsService _examineConnection;
    private readonly ITestConnectionService _testConnectionService;
    private readonly INorvoLioStatus _norvoLioStatus;
    private readonly ICSWLogger _logger;

    public SuiteConnectionTestFactory(ISoftwareSuiteConfiguration suiteCurrentConfiguration,
        IExamineConnectionComponentsService examineConnection, ITestConnectionService testConnectionService,
        INorvoLioStatus norvoLioStatus, ICSWLogger logger)
    {
        _suiteCurrentConfiguration = suiteCurrentConfiguration;
        _testConnectionService = testConnectionService;
        _examineConnection = examineConnection;
        _norvoLioStatus = norvoLioStatus;
        _logger = logger;
    }

    public ISuiteEndpointTestService CreateSuiteTestService(SuiteConnectionSettings connectionSettingsToCheck)
    {
        // The current configuration's URL is read on each call, so a change to it affects the next
        // tester created.
        return connectionSettingsToCheck.Url == _suiteCurrentConfiguration.Url
            ? new CurrentSuiteEndpointTestService(connectionSettingsToCheck, _examineConnection, _testConnectionService,
                _norvoLioStatus, _logger)
            : new NewSuiteEndpointTestService(connectionSettingsToCheck, _examineConnection);
    }

    public ISuiteEndpointTestService CreateSuiteTestService(SuiteConfiguration suiteConfigurationToCheck)
    {
        return CreateSuiteTestService(new SuiteConnectionSettings(suiteConfigurationToCheck));
    }
}
