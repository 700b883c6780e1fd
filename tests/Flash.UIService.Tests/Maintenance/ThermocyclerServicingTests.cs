using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

[Collection("Config")]
public class ThermocyclerServicingTests
{
    [Fact]
    public async Task MovesAPlateIntoACyclerAndBack()
    {
        using var instrument = new ServicingInstrument();
        instrument.PlaceInDrawer(2);
        var service = instrument.Get<IThermocyclerServicingService>();
        var cycler = instrument.Modules.TCModules[1];

        Assert.Equal(ServiceResponseCode.Success, await service.MovePlateToCyclerAsync(ServicingInstrument.Barcode, cycler.Name));
        Assert.True(cycler.HasPlate());
        Assert.Equal(ServicingInstrument.Barcode, service.GetSelectedPlateBarcode(cycler.Name));
        instrument.ReadSlotBase(2);
        Assert.Equal(ServiceResponseCode.Success, await service.ReturnPlateFromCyclerAsync(cycler.Name));

        Assert.True(instrument.Modules.Drawers[0].IsPlateExist(2));
        Assert.False(cycler.HasPlate());
        Assert.Null(service.GetSelectedModuleName(cycler.Name));
    }
}
