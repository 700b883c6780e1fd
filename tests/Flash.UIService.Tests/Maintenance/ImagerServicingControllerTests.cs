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
    public async Task PickMoveCaptureReadSaveAndReturn()
    {
        using var instrument = new ServicingInstrument();
        instrument.PlaceInDrawer(0);
        var imager = instrument.Modules.Imager;
        var filter = imager.GetAllSupportedFilters().First();
        var well = new MicroplatePos(1, 2, 0, 0);
        var capture = new ImagerSingleCaptureData
        {
            Barcode = ServicingInstrument.Barcode, Exposure = (float)imager.MinExposureDuration + 1, Gain = (float)imager.MinGain,
            MicroplatePos = well, CameraFilter = filter, LedFilter = filter, LedPower = 50
        };
        using var host = new MaintenanceHost(instrument.Share);
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);
        async Task<JObject> Post(string route, object body = null) => await MaintenanceHost.Json(
            await client.PostAsync("api/servicing/imager/" + route, body == null ? null : MaintenanceHost.Body(body)));
        async Task<JToken> Get(string route) =>
            (await MaintenanceHost.Json(await client.GetAsync("api/servicing/imager/" + route)))["payload"];

        Assert.Equal(0, (int)(await Post("pick/" + ServicingInstrument.Barcode))["code"]);
        var moved = (await Post("move-arm", well))["payload"]!;
        Assert.Equal((double)moved["x"], instrument.Modules.Hand.Position[Axis.X], 2);
        Assert.Equal(0, (int)(await Post("captureWithArgs", capture))["code"]);
        Assert.True(File.Exists(Path.Combine("Storage", "SingleCapture", "image.PNG")));
        Assert.Equal(capture.Exposure, (double)await Get("camera/exposure"), 3);
        Assert.Equal(capture.Gain, (double)await Get("camera/gain"), 3);
        var definition = (JObject)await Get("plate-definition/" + ServicingInstrument.Barcode);
        Assert.Equal((4, 6), ((int)definition["rowCount"], (int)definition["colCount"]));
        Assert.Equal((int)ServiceResponseCode.NoValidRemovableDiskWasFound, (int)(await Post("save", capture))["code"]);
        instrument.ReadSlotBase(0);
        Assert.Equal(0, (int)(await Post("return/" + ServicingInstrument.Barcode))["code"]);

        Assert.False(instrument.Modules.Hand.HasPlate());
        Assert.True(instrument.Modules.Drawers[0].IsPlateExist(0));
    }
}
