using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;
using Flash.DataModel.Suite;
using Flash.Features.Business.PlateCreating.Abstractions;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.PlateStore.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Flash.UIService.Tests.Connectors;
using Talbetra.Flash.Driver.Sensor;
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

    [Fact]
    public void DrawerEjectedAndRetractedWithItsButtonIsAuditedBothWays()
    {
        using var instrument = new Instrument(_suite);

        instrument.PressButton(1);
        Instrument.WaitUntil(() => instrument.Drawer(1).CurrentState == DrawerModuleState.Ejected && !instrument.Drawer(1).Booked, "drawer ejected");
        instrument.PressButton(1);
        Instrument.WaitUntil(() => instrument.Drawer(1).CurrentState == DrawerModuleState.Homed && !instrument.Drawer(1).Booked, "drawer retracted");

        using var scope = instrument.Services.CreateScope();
        var audited = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>().GetAllQueuedAuditTrailTasks()
            .Where(t => t.SynchronizationAudit == SynchronizationAuditEnum.Drawer).Select(t => t.EventValue.Split(' ')[1]);
        Assert.Equal(new[] { "ejected", "retracted" }, audited);
    }

    [Fact]
    public void PlateWithNoLabwareDefinitionIsFlaggedAtItsSlotAndTheInstrumentGoesOn()
    {
        using var instrument = new Instrument(_suite);
        instrument.SeedSuitePlate("ZZZ-NO-LABWARE-1");

        Load(instrument, 0, 1, "ZZZ-NO-LABWARE-1");

        var plates = instrument.Get<IFlashPlateInfoRepository>();
        Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(0, 1)?.ErrorStatus == ServiceResponseCode.PlateDefinitionNotFound, "plate flagged at its slot");
        var sequencer = instrument.Get<ITaskSequencer>();
        Assert.Empty(sequencer.GetPlate("ZZZ-NO-LABWARE-1").RunSteps);
        var uuid = instrument.SeedSuitePlate("Q24-AFTER-0001");
        Load(instrument, 1, 1, "Q24-AFTER-0001");
        Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(1, 1)?.Uuid == uuid, "next plate linked to the Suite");
        Assert.Equal(3, sequencer.GetPlate("Q24-AFTER-0001").RunSteps.Count);
    }

    [Fact]
    public void PlateTakenOutOfTheOpenedDrawerIsRemovedAndItsUnlockQueued()
    {
        using var instrument = new Instrument(_suite);
        var uuid = instrument.SeedSuitePlate("Q24-EJECT-0001");
        Load(instrument, 1, 2, "Q24-EJECT-0001");
        var plates = instrument.Get<IFlashPlateInfoRepository>();
        Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(1, 2)?.Uuid == uuid, "plate linked to the Suite");

        instrument.PressButton(1);
        Instrument.WaitUntil(() => instrument.Drawer(1).CurrentState == DrawerModuleState.Ejected && !instrument.Drawer(1).Booked, "drawer ejected");
        instrument.TakePlate(1, 2);
        instrument.PressButton(1);

        var sequencer = instrument.Get<ITaskSequencer>();
        Instrument.WaitUntil(() => sequencer.GetPlate("Q24-EJECT-0001") == null, "plate removed");
        using var scope = instrument.Services.CreateScope();
        var tasks = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>();
        Instrument.WaitUntil(() => tasks.HasPendingUnlockTasks(uuid), "unlock queued");
        Assert.Null(plates.GetPlateInfoByLocalization(1, 2)?.Uuid);
    }

    [Fact]
    public async Task CreatedPlateIsLinkedWhenLoadedAndEditedWhileLoaded()
    {
        using var instrument = new Instrument(_suite);
        var definition = Instrument.PlateJson("Q24-NEW-0001");
        definition["uuid"] = "";
        definition["name"] = "Created";
        using var scope = instrument.Services.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IPlateService>();

        var created = await service.CreatePlateAsync(definition.ToObject<FlashPlateInfo>());
        Load(instrument, 0, 3, "Q24-NEW-0001");

        Assert.Equal(ServiceResponseCode.Success, created.Code);
        var plates = instrument.Get<IFlashPlateInfoRepository>();
        Instrument.WaitUntil(() => !string.IsNullOrEmpty(plates.GetPlateInfoByLocalization(0, 3)?.Uuid), "plate linked to the Suite");
        var linked = plates.GetPlateInfoByLocalization(0, 3);
        definition["name"] = "Edited";

        var edited = await service.EditPlateAsync(definition.ToObject<FlashPlateInfo>(), linked);

        Assert.Equal(ServiceResponseCode.Success, edited.Code);
        Assert.Equal("Edited", plates.GetPlateInfoByLocalization(0, 3).Name);
        Assert.Equal(3, instrument.Get<ITaskSequencer>().GetPlate("Q24-NEW-0001").RunSteps.Count);
        var posted = _suite.Received()["postedPlates"]!.Select(p => p["plate"]!).Where(p => (string)p["uuid"] == linked.Uuid);
        Assert.Equal(new[] { "Created", "Edited" }, posted.Select(p => (string)p["name"]).Distinct());
    }

    [Fact]
    public void RunPlateImagesItsWellsQueuesTheirUploadAndReturnsItToItsSlot()
    {
        using var instrument = new Instrument(_suite);
        var uuid = instrument.SeedSuitePlate("Q24-RUN-0001");
        Load(instrument, 0, 0, "Q24-RUN-0001");
        var plates = instrument.Get<IFlashPlateInfoRepository>();
        Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(0, 0)?.Uuid == uuid, "plate linked to the Suite");
        var sequencer = instrument.Get<ITaskSequencer>();

        sequencer.RunPlate("Q24-RUN-0001");

        Instrument.WaitUntil(() => sequencer.GetPlate("Q24-RUN-0001").ExecutionState == PlateState.Completed, "plate run", 240);
        Instrument.WaitUntil(() => instrument.Drawer(0).Slots[0].IsPlatePresentInSlot && !instrument.Drawer(0).Booked, "plate back in its slot");
        Assert.Contains(instrument.Get<IFlashPlateMessageBuffer>().DequeueAll(), u => u.FlashPlateInfo?.Uuid == uuid);
        Assert.Equal(100f, plates.GetPlateInfoByBarcode("Q24-RUN-0001").Progress);
        var images = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Storage", uuid, "2-Imaging"), "*.PNG", SearchOption.AllDirectories);
        Assert.NotEmpty(images);
        Assert.NotEmpty(instrument.Get<IPngMetadataHelper>().ReadMetadata(images[0]));
        using var scope = instrument.Services.CreateScope();
        var uploads = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>().GetAllQueuedImageFlashTasks();
        Assert.Contains(uploads, u => u.CanonicalPath.StartsWith(uuid + "/2-Imaging/"));
    }

    [Fact]
    public void PlateInAThermocyclerThatNoRunPutThereFaultsItWhenAThermocycleStepIsEvaluated()
    {
        using var instrument = new Instrument(_suite);
        var uuid = instrument.SeedSuitePlate("Q24-TC-0001");
        Load(instrument, 0, 2, "Q24-TC-0001");
        Instrument.WaitUntil(() => instrument.Get<IFlashPlateInfoRepository>().GetPlateInfoByLocalization(0, 2)?.Uuid == uuid, "plate linked to the Suite");
        var cycler = instrument.Get<IHardwareInfo>().ThermoCyclerModules[0];
        ((TrueFalseSensorSimulator)cycler.PlatePresenceSensor.BaseSensor).SetValue(true);

        var sequencer = instrument.Get<ITaskSequencer>();

        sequencer.RunPlate("Q24-TC-0001");

        // the plate is thermocycled in another thermocycler
        Instrument.WaitUntil(() => sequencer.GetPlate("Q24-TC-0001").ExecutionState == PlateState.Completed, "plate run", 240);
        Assert.Equal(ServiceResponseCode.CyclerPlateStillDetected, cycler.ErrorCode);
    }

    [Fact]
    public void RunningPlatesSwapPrioritiesAndAreAborted()
    {
        using var instrument = new Instrument(_suite);
        var plates = instrument.Get<IFlashPlateInfoRepository>();
        foreach (var (drawer, barcode) in new[] { (0, "Q24-PRIO-0001"), (1, "Q24-PRIO-0002") })
        {
            var uuid = instrument.SeedSuitePlate(barcode);
            Load(instrument, drawer, 1, barcode);
            Instrument.WaitUntil(() => plates.GetPlateInfoByLocalization(drawer, 1)?.Uuid == uuid, "plate linked to the Suite");
        }

        var sequencer = instrument.Get<ITaskSequencer>();
        var priorities = instrument.Get<IPlatePriorityController>();
        Assert.Equal(ServiceResponseCode.PlateIsNotRunning, priorities.IncreasePriority("Q24-PRIO-0002"));
        sequencer.RunPlate("Q24-PRIO-0001");
        sequencer.RunPlate("Q24-PRIO-0002");
        Instrument.WaitUntil(() => sequencer.GetPlate("Q24-PRIO-0002").ExecutionState == PlateState.Running, "both plates running");
        var before = (sequencer.GetPlate("Q24-PRIO-0001").PlateInfo.Priority, sequencer.GetPlate("Q24-PRIO-0002").PlateInfo.Priority);

        Assert.Equal(ServiceResponseCode.Success, priorities.IncreasePriority("Q24-PRIO-0002"));
        Assert.Equal((before.Item2, before.Item1), (sequencer.GetPlate("Q24-PRIO-0001").PlateInfo.Priority, sequencer.GetPlate("Q24-PRIO-0002").PlateInfo.Priority));

        sequencer.AbortAllRunningPlates();
        Instrument.WaitUntil(() => new[] { "Q24-PRIO-0001", "Q24-PRIO-0002" }.All(b =>
            sequencer.GetPlate(b).ExecutionState == PlateState.Aborted) && !sequencer.IsAnyRunningPlates(), "runs aborted");
    }
}
