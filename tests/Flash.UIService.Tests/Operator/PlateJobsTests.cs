using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Storages.PlateStore.Abstractions;
using Flash.UIService.Tests.Connectors;
using Xunit;

namespace Flash.UIService.Tests.Operator;

/// <summary>
/// The plate jobs on the simulated instrument through the classes as Program.cs joins them.
/// </summary>
[Collection(SuiteCollection.Name)]
public class PlateJobsTests
{
    private readonly SuiteFixture _suite;

    public PlateJobsTests(SuiteFixture suite) => _suite = suite;

    /// <summary>Ejects the drawer with its button, puts a plate in the slot and retracts it with the button.</summary>
    private static void Load(Instrument instrument, int drawer, int slot, string barcode)
    {
        instrument.PressButton(drawer);
        Instrument.WaitUntil(() => instrument.Drawer(drawer).CurrentState == DrawerModuleState.Ejected && !instrument.Drawer(drawer).Booked, "drawer ejected");
        instrument.PutPlate(drawer, slot, barcode);
        instrument.PressButton(drawer);
    }

    [Fact]
    public void LoadedPlateIsScannedLinkedToTheSuiteAndGivenItsTasks()
    {
        using var instrument = new Instrument(_suite);
        var uuid = instrument.SeedSuitePlate("Q24-LOAD-0001");

        Load(instrument, 0, 1, "Q24-LOAD-0001");

        var plates = instrument.Get<IFlashPlateInfoRepository>();
        Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(0, 1)?.Uuid == uuid, "plate linked to the Suite");
        var plate = instrument.Get<ITaskSequencer>().GetPlate("Q24-LOAD-0001");
        Assert.Equal(ServiceResponseCode.Success, plates.GetPlateInfoByLocalization(0, 1).ErrorStatus);
        Assert.Equal(3, plate.RunSteps.Count);
        Assert.NotNull(_suite.Received()["locks"]![uuid]); // locked for this instrument
    }
}
