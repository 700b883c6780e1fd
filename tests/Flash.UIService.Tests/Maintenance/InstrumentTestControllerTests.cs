using System.Net;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.NorvoLio.Client.Permissions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class InstrumentTestControllerTests
{
    private readonly (IInstrumentTestService Service, Recorder<IInstrumentTestService> Recorder) _tests = Recorder<IInstrumentTestService>.Create();

    private MaintenanceHost Host() => new(s => s.AddSingleton(_tests.Service));

    [Theory]
    [InlineData("start/true", "StartInstrumentExtendedTest")]
    [InlineData("start/false", "StartInstrumentQuickTest")]
    [InlineData("check-sensors/3", "StartSensorCheck")]
    public async Task RouteStartsItsTest(string route, string method)
    {
        using var host = Host();

        var response = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_AdminFunctions).PostAsync($"api/self-test/{route}", null));

        Assert.True((bool)response["payload"]);
        Assert.Equal(method, Assert.Single(_tests.Recorder.Calls).Method);
    }

    [Fact]
    public async Task SaveResultPassesTheLog()
    {
        using var host = Host();

        await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_LimitedAdminFunctions)
            .PostAsync("api/self-test/save-result", MaintenanceHost.Body(new { LogResult = "Hand: Success" })));

        Assert.Equal("Hand: Success", ((InstrumentTestLogResult)Assert.Single(_tests.Recorder.Calls).Args[0]).LogResult);
    }

    [Fact]
    public async Task SensorCheckNeedsTheAdminPermission()
    {
        using var host = Host();

        var limited = await host.Client(NorvoLioPermission.Flash_Common_LimitedAdminFunctions).PostAsync("api/self-test/check-sensors/3", null);
        var quick = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_LimitedAdminFunctions).PostAsync("api/self-test/start/false", null));

        Assert.Equal(HttpStatusCode.Forbidden, limited.StatusCode);
        Assert.Equal((int)ServiceResponseCode.Ok, (int)quick["code"]);
        Assert.Equal("StartInstrumentQuickTest", Assert.Single(_tests.Recorder.Calls).Method);
    }
}
