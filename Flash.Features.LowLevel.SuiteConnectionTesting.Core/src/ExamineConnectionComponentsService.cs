using System.Net;
using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.DataModel.Suite;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core;

internal class ExamineConnectionComponentsService : IExamineConnectionComponentsService
{
    private readonly ITestConnectionService _testConnectionService;

    public ExamineConnectionComponentsService(ITestConnectionService testConnectionService)
    {
        _testConnectionService = testConnectionService;
    }

    public Task<TestConnectionResult> TestWithoutAuthorizationAsync(SuiteConnectionSettings settings, CancellationToken cancellationToken) =>
        _testConnectionService.TestConnectionWithoutAuthorizationAsync(settings, cancellationToken);

    // A Suite that answered at all tells whether its API version fits; one that did not leaves compatibility unknown.
    public ConnectionCheckResult Evaluate(TestConnectionResult testConnectionResult)
    {
        var code = testConnectionResult.ToServiceResponseCode();
        ServiceResponseCode? compatibility = code switch
        {
            ServiceResponseCode.NotAcceptable_ApiMissMatch => ServiceResponseCode.NotAcceptable_ApiMissMatch,
            _ when testConnectionResult.StatusCode == HttpStatusCode.ServiceUnavailable => null,
            _ => ServiceResponseCode.Code0_Ok
        };

        return new ConnectionCheckResult(code, compatibility);
    }
}
