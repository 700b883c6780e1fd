using Flash.DataModel.Service;
using Flash.DataModel.Suite;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;

public interface ISuiteConnectionTestFactory
{
    ISuiteEndpointTestService CreateSuiteTestService(SuiteConnectionSettings connectionSettingsToCheck);
    ISuiteEndpointTestService CreateSuiteTestService(SuiteConfiguration suiteConfigurationToCheck);
}
