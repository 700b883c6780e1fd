using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.NorvoLio.Client.Permissions;
using Flash.Storages.MicroplateStore.Abstractions;
using Talbetra.Flash.Driver.Motor;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

[Collection("Config")]
public class PrimerRollerServicingControllerTests
{
    [Fact]
    public async Task StoreRunReturn()
    {
        using var instrument = new ServicingInstrument();
        instrument.PlaceInDrawer(1);
        instrument.Get<IMicroplateReferenceRepository>().GetFirstOrNull(ServicingInstrument.Barcode).VelocityProfiles
            .Add(new VelocityProfile { Uuid = "vp-1", Name = "servicing", Waypoints = new() { new FlashMotorTarget(12, 100, 500) } });
        using var host = new MaintenanceHost(instrument.Share);
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);
        async Task<ServiceResponseCode> Post(string route) =>
            (ServiceResponseCode)(int)(await MaintenanceHost.Json(await client.PostAsync("api/servicing/primer-roller/" + route, null)))["code"];

        Assert.Equal(ServiceResponseCode.PlateNotFoundInDrawer, await Post("store/Q24999999"));
        Assert.Equal(ServiceResponseCode.Success, await Post("store/" + ServicingInstrument.Barcode));
        Assert.True(instrument.Modules.PrimerRoller.HasPlate());
        Assert.Equal(ServiceResponseCode.PrimingRollingFailedVelocityProfileIsNotFound, await Post("run/vp-2"));
        Assert.Equal(ServiceResponseCode.Success, await Post("run/vp-1"));
        instrument.ReadSlotBase(1);
        Assert.Equal(ServiceResponseCode.Success, await Post("return/" + ServicingInstrument.Barcode));

        Assert.True(instrument.Modules.Drawers[0].IsPlateExist(1));
        Assert.Equal(ServiceResponseCode.SelectNoPlateSelected, await Post("return/" + ServicingInstrument.Barcode));
    }
}
