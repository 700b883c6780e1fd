using Flash.Common.Coordinate;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.DataModel.Plates;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Registrations;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using Newtonsoft.Json.Linq;
using Flash.Common.Services.Registrations;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Sequence;
using Flash.DataModel.Tasks;
using Flash.Driver;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;
using Flash.Features.Business.Maintenance.Calibration.Core.Imager;
using Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller;
using Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller.Concrete;
using Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler;
using Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler.Concrete;
using Flash.Features.Business.Maintenance.Calibration.Core.TransportLock;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.Common.Maintenance.Operator;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Registrations;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.ThermoCycler;
using Flash.NorvoLio.Client.Permissions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.PlateStore.Core;
using Flash.UIService.Tests.Storages;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Driver.Sensor;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// The calibration services on the simulated instrument (modules built from the shipped Config, fake bus), behind
/// their controllers. Files a save writes into the output's Config are put back afterwards.
/// </summary>
[Collection("Config")]
public sealed class CalibrationServicesTests : IDisposable
{
    private static readonly string Config = Path.Combine(AppContext.BaseDirectory, "Config");
    private readonly Dictionary<string, string?> _files = new();
    private readonly (IAuditTrailService Service, Recorder<IAuditTrailService> Recorder) _audit = Recorder<IAuditTrailService>.Create();
    private readonly ServiceProvider _instrument = StorageFixture.Services(s =>
    {
        s.AddInstrumentModules();
        s.AddMicroplateStore();
        s.AddImagingPositionFeature();
        s.AddSingleton<IMaintenanceCommandContainer, MaintenanceCommandContainer>();
    });

    public CalibrationServicesTests()
    {
        Keep("Sequences/Hand/StoreToDrawer1Slot1.sequence", "Sequences/Hand/RetrieveFromDrawer1Slot1.sequence", "Sequences/Hand/ScanDrawer1Slot1.sequence",
            "Sequences/PrimerRoller/RollCalibration.sequence", "Sequences/Instrument/TransportLock.sequence",
            "HandCameraTuning.var.json", "Imager/Imager.var.json");
        _instrument.GetRequiredService<IInstrumentFunctionLifecycleService>().Initialize();
    }

    private IInstrumentModules Modules => _instrument.GetRequiredService<IInstrumentModules>();

    private IMaintenanceCommandContainer Commands => _instrument.GetRequiredService<IMaintenanceCommandContainer>();

    [Fact]
    public async Task HandTaughtAtADrawerSlotIsSavedThroughTheCache()
    {
        Modules.Hand.Initialize();
        Modules.Hand.Home();
        Modules.Drawers[0].Initialize();
        Modules.Drawers[0].Home();
        ((SensorSimulator<bool>)Modules.Hand.TeachingSensor.BaseSensor).SetValue(true);
        var progress = Recorder<IGripperCalibrationProgressNotifier>.Create();
        using var host = HandHost(progress.Service);
        var client = host.Client(NorvoLioPermission.ManagementWorklistWrite);

        var started = await MaintenanceHost.Json(await client.PostAsync($"api/calibration/hand/sequence/drawer/{Modules.Drawers[0].Name}/0", null));
        await Until(() => Commands.GetCommand<GripperCalibrationCommand>()!.CurrentTask.State == TaskState.Completed);
        var saved = await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand/save", null));

        Assert.Equal((int)ServiceResponseCode.Success, (int)started["code"]);
        Assert.True((bool)saved["payload"]);
        var store = Cache.GetSequenceCacheItem<ModuleSequence>(SequenceCacheKey.HandSequencesStoreToDrawer1Slot1);
        Assert.Equal(new[] { "50,20,0", "50,20,50", "50,20,0" }, store.Sequences.OfType<SequenceMultiAxisArmMove>().Select(m => m.PositionXYZR));
        Assert.Equal(6, progress.Recorder.Calls.Count);
        Assert.Equal(3, _audit.Recorder.Calls.Count);
        Assert.Null(Commands.GetCommand<GripperCalibrationCommand>());
    }

    [Fact]
    public async Task AbortedHandTeachingStopsAndLeavesNothingToSave()
    {
        Modules.Hand.Initialize();
        Modules.Hand.Home();
        using var host = HandHost(Recorder<IGripperCalibrationProgressNotifier>.Create().Service);
        var client = host.Client(NorvoLioPermission.ManagementWorklistWrite);

        await client.PostAsync("api/calibration/hand/sequence/primer/PrimerRoller", null);
        var command = Commands.GetCommand<GripperCalibrationCommand>()!;
        await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand/abort", null));
        await Until(() => command.CurrentTask.State == TaskState.Abort && Modules.Hand.Free);
        var saved = await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand/save", null));

        Assert.Null(command.CurrentTask.Sequences);
        Assert.Equal((int)ServiceResponseCode.Internal_Service_Error_933, (int)saved["code"]);
        Assert.Empty(_audit.Recorder.Calls);
    }

    [Fact]
    public async Task TeachingSensorOffsetIsSavedAndItsHeightMovesEveryTeachingStart()
    {
        using var host = HandHost(Recorder<IGripperCalibrationProgressNotifier>.Create().Service);
        var client = host.Client(NorvoLioPermission.ManagementWorklistWrite);

        await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand/teaching-sensor-offset/save", MaintenanceHost.Body(new { X1 = 1, X2 = 2, Y = 3, Z = 4.567 })));
        var offset = (await MaintenanceHost.Json(await client.GetAsync("api/calibration/hand/teaching-sensor-offset")))["payload"]!;

        Assert.Equal(4.567, (double)offset["z"]);
        Assert.Equal(4.57, Cache.GetHandTeachingSettings("TeachCycler1").SearchStartPositionOffset.Z);
        Assert.True(File.Exists(Path.Combine(Config, "MechanicalTeaching/Hand/TeachingSettings/TeachDrawer1Slot1.var.json")));
    }

    [Fact]
    public async Task TransportLockPositionIsReadSavedAndReadBack()
    {
        using var host = HandHost(Recorder<IGripperCalibrationProgressNotifier>.Create().Service);
        var client = host.Client(NorvoLioPermission.ManagementWorklistWrite);

        var shipped = (await MaintenanceHost.Json(await client.GetAsync("api/calibration/hand/transport-lock")))["payload"]!;
        var saved = await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand/transport-lock/save", MaintenanceHost.Body(new { x = 10.5, y = 20.25, z = 3 })));
        var read = (await MaintenanceHost.Json(await client.GetAsync("api/calibration/hand/transport-lock")))["payload"]!;

        Assert.Equal((int)ServiceResponseCode.Success, (int)shipped["code"]);
        Assert.Equal(0.0, (double)shipped["payload"]!["x"]);
        Assert.True((bool)saved["payload"]);
        Assert.Equal((10.5, 20.25, 3.0), ((double)read["payload"]!["x"], (double)read["payload"]!["y"], (double)read["payload"]!["z"]));
        Assert.Contains("<Position>10.5,20.25,3</Position>", File.ReadAllText(Path.Combine(Config, "Sequences/Instrument/TransportLock.sequence")));
    }

    [Fact]
    public async Task CyclerCalibrationStartedOnAClampedCartridgeIsAborted()
    {
        var cycler = Modules.TCModules[0];
        cycler.Initialize();
        cycler.Home();
        ((SensorSimulator<bool>)cycler.PlatePresenceSensor.BaseSensor).SetValue(true);
        cycler.ClampCartridge();
        var tracker = Recorder<IBarcodesTracker>.Create();
        tracker.Recorder.Answers["GetPlateInfo"] = new PlateInfo("TC000001", null, null, new PlatePositionAtDrawer(Modules.Drawers[0], 0));
        var evaluator = ActivatorUtilities.CreateInstance<MaintenanceCommandEvaluator>(_instrument, tracker.Service, Recorder<IMicroplateReferenceRepository>.Create().Service);
        var service = ActivatorUtilities.CreateInstance<ThermocycleCalibrationService>(_instrument, tracker.Service, evaluator,
            Recorder<IMessageBus>.Create().Service, Recorder<IMaintenanceCommandNotifier>.Create().Service, Recorder<IErrorClearingRequestHandler>.Create().Service,
            ActivatorUtilities.CreateInstance<ThermocyclerCalibrationOutputService>(_instrument));

        var started = service.StartThermoCalibrationAsync(cycler.Name);
        await Until(() => Commands.GetCommand<ThermocycleCalibrationCommand>(cycler.Name)?.CurrentTask.TaskProgressReport.IsProcessing == true);
        var command = Commands.GetCommand<ThermocycleCalibrationCommand>(cycler.Name)!;
        await service.CancelThermoCalibrationAsync();
        var (code, result) = await started;

        Assert.Equal(ServiceResponseCode.Ok, code);
        Assert.Equal(TaskState.Aborted, command.CurrentTask.State);
        Assert.Null(result!.MaintenanceOutputs);
        Assert.False(cycler.Booked);
        Assert.Null(Commands.GetCommand<ThermocycleCalibrationCommand>(cycler.Name));
    }

    [Fact]
    public async Task RefusedReturnOfTheCyclerPlateLeavesItTrackedForARetry()
    {
        var cycler = Modules.TCModules[0];
        cycler.Initialize();
        cycler.Home();
        ((SensorSimulator<bool>)cycler.PlatePresenceSensor.BaseSensor).SetValue(true);
        var tracker = ActivatorUtilities.CreateInstance<BarcodesTracker>(_instrument);
        tracker.ReportPlatePosition(cycler.Name, new PlateInfo("TC000001", null, null, new PlatePositionAtDrawer(Modules.Drawers[0], 0)));
        var evaluator = ActivatorUtilities.CreateInstance<MaintenanceCommandEvaluator>(_instrument, tracker, Recorder<IMicroplateReferenceRepository>.Create().Service);
        var service = ActivatorUtilities.CreateInstance<ThermocycleCalibrationService>(_instrument, tracker, evaluator,
            Recorder<IMessageBus>.Create().Service, Recorder<IMaintenanceCommandNotifier>.Create().Service, Recorder<IErrorClearingRequestHandler>.Create().Service,
            ActivatorUtilities.CreateInstance<ThermocyclerCalibrationOutputService>(_instrument));

        Assert.Equal(ServiceResponseCode.SvcHandNotReady, await service.MoveCyclerCalibrationPlateToDrawerAsync(cycler.Name));
        Assert.Equal(ServiceResponseCode.SvcHandNotReady, await service.MoveCyclerCalibrationPlateToDrawerAsync(cycler.Name));
    }

    [Fact]
    public async Task PrimerRollCalibrationIsSavedButFillingWithoutAMotorSkipIsNot()
    {
        var primer = Modules.PrimerRoller;
        primer.Initialize();
        primer.Home();
        primer.UnClamp();
        primer.Clamp();
        ((SensorSimulator<bool>)Modules.PrimerRoller.PlatePresenceSensor.BaseSensor).SetValue(true);
        var roll = ActivatorUtilities.CreateInstance<PrimerRollCalibrationService>(_instrument);
        var filling = ActivatorUtilities.CreateInstance<PrimerFillingCalibrationService>(_instrument);
        using var host = Host(s => s.AddSingleton<IPrimerRollCalibrationService>(roll).AddSingleton<IPrimerFillingCalibrationService>(filling));
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);

        Assert.Equal(ServiceResponseCode.Success, roll.StartCalibration());
        await Until(() => Commands.GetCommand<PrimerRollCalibrationCommand>()!.CurrentTask.State != TaskState.Started);
        Assert.Equal(ServiceResponseCode.Success, filling.StartCalibration());
        await Until(() => Commands.GetCommand<PrimerFillingCalibrationCommand>()!.CurrentTask.State != TaskState.Started);
        var status = (await MaintenanceHost.Json(await client.GetAsync("api/calibration/primer/status")))["payload"]!;
        var savedRoll = await MaintenanceHost.Json(await client.PostAsync("api/calibration/primer/save/roll", null));
        var savedFilling = await MaintenanceHost.Json(await client.PostAsync("api/calibration/primer/save/filling", null));

        Assert.True((bool)status["isRollCalibrating"]);
        Assert.True((bool)status["isPlateDetected"]);
        Assert.Equal((int)ServiceResponseCode.PrimerFillingMotorSkipFailed, (int)status["fillingStatus"]);
        var rollResult = (double)status["rollResult"];
        Assert.True((bool)savedRoll["payload"]);
        Assert.Equal((int)ServiceResponseCode.CalibrationCommandNotSuccessful, (int)savedFilling["code"]);
        var move = (SequenceMotorMove)Cache.GetSequenceCacheItem<ModuleSequence>(SequenceCacheKey.PrimerRollerRollCalibration).Sequences.Single();
        Assert.Equal(rollResult, move.Position, 3);
        Assert.Single(_audit.Recorder.Calls);
    }

    [Fact]
    public async Task ImagerCalibrationPicksThePlateMovesTheArmSetsTheCameraAndSavesTheCorners()
    {
        var drawer = Modules.Drawers[0];
        ((SensorSimulator<bool>)drawer.Slots[0].PlateSensor.BaseSensor).SetValue(true);
        foreach (var module in Modules.Drawers)
        {
            module.Initialize();
            module.Home();
        }

        drawer.SetPlateRecognitionInSlots(new bool?[] { true, false, false, false });
        Modules.Hand.Initialize();
        Modules.Hand.Home();
        var imager = Modules.Imager;
        imager.Initialize();
        imager.Home();
        var tracker = Recorder<IBarcodesTracker>.Create();
        tracker.Recorder.Answers["SearchBarcodeInDrawer"] = new PlatePositionAtDrawer(drawer, 0);
        using var host = Host(s =>
        {
            s.AddSingleton(tracker.Service);
            s.AddSingleton(Recorder<IMessageBus>.Create().Service);
            s.AddSingleton(Recorder<ICameraAutoFocusService>.Create().Service);
            foreach (var type in new[] { typeof(IMicroplateReferenceRepository), typeof(IImagingHandPositionService), typeof(IHandCameraTuningService), typeof(ISystemInformationProvider) })
            {
                s.AddSingleton(type, _ => _instrument.GetRequiredService(type));
            }

            s.AddTransient<IImagerCalibrationService, ImagerCalibrationService>();
        });
        _instrument.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        var client = host.Client(NorvoLioPermission.Flash_Common_AdminFunctions);
        var exposure = Math.Round(imager.MinExposureDuration + 1, 2);
        async Task<JObject> Post(string route, object body = null) =>
            await MaintenanceHost.Json(await client.PostAsync("api/calibration/imager/" + route, body == null ? null : MaintenanceHost.Body(body)));

        Assert.Equal(0, (int)(await Post("pick/Q24000123"))["code"]);
        var corner = (await Post("proceed/0"))["payload"]!;
        Assert.Equal((double)corner["x"], Modules.Hand.Position[Axis.X], 2);
        Assert.Equal((double)corner["y"], Modules.Hand.Position[Axis.Y], 2);
        var moved = (await Post("arm/move", new { X = 80, Y = 25, Z = 31 }))["payload"]!;
        Assert.Equal((80.0, 31.0), ((double)moved["x"], (double)moved["z"]));
        Assert.Equal(0, (int)(await Post(FormattableString.Invariant($"setting/exposure/{exposure}")))["code"]);
        Assert.Equal(0, (int)(await Post(FormattableString.Invariant($"setting/gain/{imager.MinGain}")))["code"]);
        var corners = Enumerable.Range(0, 4).Select(i => new { X = 80 + i, Y = 25.0, Z = 31.0 }).ToArray();
        Assert.True((bool)(await Post("save", corners))["payload"]);

        Assert.Equal(exposure, imager.GetCaptureExposure(), 3);
        Assert.Equal(imager.MinGain, imager.GetCaptureGain(), 3);
        Assert.Equal(81, Cache.GetHandCameraTuningConfigJson().WellCorners[WellCorner.TopRight].HandX);
        Assert.Single(_audit.Recorder.Calls);
        Assert.True(Modules.Hand.HasPlate());
        Assert.False(drawer.IsPlateExist(0));
    }

    [Fact]
    public void FailedImagerCalibrationPickFreesTheDrawers()
    {
        foreach (var module in Modules.Drawers)
        {
            module.Initialize();
            module.Home();
        }

        Modules.Hand.Initialize();
        Modules.Hand.Home();
        Modules.Imager.Initialize();
        Modules.Imager.Home();
        ((SensorSimulator<bool>)Modules.Hand.PlatePresenceSensor.BaseSensor).SetValue(true);
        var tracker = Recorder<IBarcodesTracker>.Create();
        tracker.Recorder.Answers["SearchBarcodeInDrawer"] = new PlatePositionAtDrawer(Modules.Drawers[0], 0);
        _instrument.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        var service = ActivatorUtilities.CreateInstance<ImagerCalibrationService>(_instrument, tracker.Service, Recorder<IMessageBus>.Create().Service,
            Recorder<ICameraAutoFocusService>.Create().Service);

        var failed = service.MovePlateToImager("Q24000123");
        ((SensorSimulator<bool>)Modules.Hand.PlatePresenceSensor.BaseSensor).SetValue(false);
        Modules.Hand.ClearFault();

        Assert.Equal(ServiceResponseCode.ModuleOperationFailedPlateStillOnHand, failed);
        Assert.Equal(ServiceResponseCode.Ok, service.MovePlateToImager("Q24000123"));
    }

    public void Dispose()
    {
        _instrument.GetRequiredService<IInstrumentFunctionLifecycleService>().Shutdown();
        _instrument.Dispose();
        foreach (var file in Directory.GetFiles(Path.Combine(Config, "MechanicalTeaching"), "*.var.json", SearchOption.AllDirectories))
        {
            File.Delete(file);
        }

        foreach (var (path, content) in _files)
        {
            if (content == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, content);
            }
        }
    }

    private ICacheService Cache => _instrument.GetRequiredService<ICacheService>();

    private MaintenanceHost Host(Action<IServiceCollection> services) => new(s =>
    {
        foreach (var type in new[] { typeof(IInstrumentModules), typeof(IHardwareInfo), typeof(ICacheService), typeof(IConfigFileSaver), typeof(IMaintenanceCommandContainer) })
        {
            s.AddSingleton(type, _ => _instrument.GetRequiredService(type));
        }

        s.AddSingleton(_audit.Service);
        services(s);
    });

    private MaintenanceHost HandHost(IGripperCalibrationProgressNotifier progress) => Host(s =>
    {
        s.AddSingleton(progress);
        s.AddSingleton(Recorder<IImagerCalibrationService>.Create().Service);
        s.AddTransient<ITransportLockCalibrationService, TransportLockCalibrationService>();
        s.AddSingleton<HandTeachingOffsetService>();
        s.AddSingleton<IHandTeachingSettingsService, HandTeachingSettingsService>();
        s.AddTransient<IHandToModuleCalibrationService, HandToModuleCalibrationService>();
        s.AddTransient<IHandGripperCalibrationService, HandGripperCalibrationService>();
    });

    private void Keep(params string[] files)
    {
        foreach (var file in files.Select(f => Path.Combine(Config, f)))
        {
            _files[file] = File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 600 && !done(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(done());
    }
}
