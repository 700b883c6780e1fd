using System.Net;
using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// How the Suite connector treats answers the stand-in does not give: retried server errors, a disabled lock
/// feature (412) and a redirect to an HTML page; the answers come from a scripted transport.
/// </summary>
[Collection(SuiteCollection.Name)]
public class SuiteErrorRulesTests
{
    private const string PLATE = "{\"uuid\":\"5eed0001-0000-1000-8000-000000000001\",\"plateOwners\":[],\"dpcrRunSteps\":[]}";
    private readonly SuiteFixture _suite;

    public SuiteErrorRulesTests(SuiteFixture suite) => _suite = suite;

    [Fact]
    public async Task ServerErrorsAreRetriedUntilTheLockSucceeds()
    {
        var transport = new Scripted((HttpStatusCode.ServiceUnavailable, ""), (HttpStatusCode.ServiceUnavailable, ""), (HttpStatusCode.OK, PLATE));

        var plate = await Lock(transport);

        Assert.Equal(ServiceResponseCode.Ok, plate.ErrorStatus);
        Assert.Equal(3, transport.Calls);
    }

    [Fact]
    public async Task DisabledLockingIsAGeneralError()
    {
        var plate = await Lock(new Scripted((HttpStatusCode.PreconditionFailed, "{\"code\":\"LockingDisabled\",\"message\":\"off\"}")));

        Assert.Equal(ServiceResponseCode.GeneralError, plate.ErrorStatus);
    }

    [Fact]
    public async Task RedirectToAWebPageIsAGeneralErrorWhenLockFailuresAreNotIgnored()
    {
        var plate = await Lock(new Scripted((HttpStatusCode.OK, "<!doctype html><html>login</html>")));

        Assert.Equal(ServiceResponseCode.GeneralError, plate.ErrorStatus);
    }

    [Fact]
    public async Task ServerErrorAfterARefusedTokenIsReportedLikeAnyRefusedLock()
    {
        var plate = await Lock(new Scripted((HttpStatusCode.Unauthorized, ""), (HttpStatusCode.ServiceUnavailable, "")));

        Assert.Equal(ServiceResponseCode.ResultRejectedByOwnershipControl, plate.ErrorStatus);
    }

    private async Task<Flash.DataModel.Suite.FlashPlateInfo> Lock(Scripted transport)
    {
        using var services = _suite.Services(suiteTransport: () => transport);
        return await services.GetRequiredService<IPlateApiService>().LockPlateAsync("5eed0001-0000-1000-8000-000000000001");
    }

    private class Scripted : HttpMessageHandler
    {
        private readonly Queue<(HttpStatusCode Status, string Body)> _answers;

        public Scripted(params (HttpStatusCode, string)[] answers) => _answers = new(answers);

        public int Calls { get; private set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Calls++;
            var (status, body) = _answers.Count > 1 ? _answers.Dequeue() : _answers.Peek();
            return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
        }
    }
}
