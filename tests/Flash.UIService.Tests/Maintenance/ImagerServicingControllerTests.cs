using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Service;
using Flash.NorvoLio.Client.Permissions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

[Collection("Config")]
public class ImagerServicingControllerTests
{
    [Fact]
    public async Task PickCaptureMoveReadSaveAndReturn()
    {
        using var instrument = new ServicingInstrument();
        var imager = instrument.Modules.Imager;
        imager.SetCaptureExposure(imager.MinExposureDuration + 1);
        instrument.Imager.Recorder.Answers["MoveHand"] = new Position3D(10, 20, 3);
        using var host = new MaintenanceHost(instrument.Share);
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);
        var well = new MicroplatePos(1, 2, 0, 0);
        var capture = new ImagerSingleCaptureData { Barcode = ServicingInstrument.Barcode, Exposure = 20, Gain = 2, MicroplatePos = well };
        async Task<JObject> Post(string route, object body = null) => await MaintenanceHost.Json(
            await client.PostAsync("api/servicing/imager/" + route, body == null ? null : MaintenanceHost.Body(body)));
        async Task<JToken> Get(string route) =>
            (await MaintenanceHost.Json(await client.GetAsync("api/servicing/imager/" + route)))["payload"];

        Assert.True((bool)(await Post("pick/" + ServicingInstrument.Barcode))["payload"]);
        Assert.True((bool)(await Post("captureWithArgs", capture))["payload"]);
        Assert.Equal(20, (double)(await Post("move-arm", well))["payload"]!["y"]);
        Assert.Equal(imager.MinExposureDuration + 1, (double)await Get("camera/exposure"), 3);
        Assert.Equal(imager.GetCaptureGain(), (double)await Get("camera/gain"), 3);
        var definition = (JObject)await Get("plate-definition/" + ServicingInstrument.Barcode);
        var save = await Post("save", capture);
        Assert.True((bool)(await Post("return/" + ServicingInstrument.Barcode))["payload"]);

        Assert.Equal((4, 6), ((int)definition["rowCount"], (int)definition["colCount"]));
        Assert.Equal((int)ServiceResponseCode.NoValidRemovableDiskWasFound, (int)save["code"]);
        var calls = instrument.Imager.Recorder.Calls;
        Assert.Equal(new[] { "MovePlateToImager", "SingleCapture", "MoveHand", "ReturnPlateFromImager" }, calls.Select(c => c.Method));
        Assert.Equal(20, ((ImagerSingleCaptureData)calls[1].Args[0]).Exposure);
        Assert.Equal(well.WellCol, ((MicroplatePos)calls[2].Args[0]).WellCol);
    }
}
