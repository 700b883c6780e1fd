using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.NorvoLio.Client.Permissions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class PrimerRollerServicingControllerTests
{
    private readonly (IServiceOperator Service, Recorder<IServiceOperator> Recorder) _operator = Recorder<IServiceOperator>.Create();
    private readonly (IPrimerRollerServicingService Service, Recorder<IPrimerRollerServicingService> Recorder) _servicing = Recorder<IPrimerRollerServicingService>.Create();

    [Fact]
    public async Task StoreRunReturn()
    {
        _servicing.Recorder.Answers["PrimeFilling"] = ServiceResponseCode.PrimerRollerModuleFaulted;
        using var host = new MaintenanceHost(s => s.AddSingleton(_operator.Service).AddSingleton(_servicing.Service));
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);

        var store = await MaintenanceHost.Json(await client.PostAsync("api/servicing/primer-roller/store/PLATE1", null));
        var run = await MaintenanceHost.Json(await client.PostAsync("api/servicing/primer-roller/run/uuid-1", null));
        await MaintenanceHost.Json(await client.PostAsync("api/servicing/primer-roller/return/PLATE1", null));

        Assert.True((bool)store["payload"]);
        Assert.Equal(("MovePlateToPrimer", "PLATE1"), (_operator.Recorder.Calls[0].Method, _operator.Recorder.Calls[0].Args[0]));
        Assert.Equal((int)ServiceResponseCode.PrimerRollerModuleFaulted, (int)run["code"]);
        Assert.False((bool)run["payload"]);
        Assert.Equal(new[] { "PrimeFilling", "ReturnPlateFromPrimer" }, _servicing.Recorder.Calls.Select(c => c.Method));
    }
}
