using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.RunStepToTaskConverter.RunSteps;
using Flash.Features.Business.PlateProcessing.Core.PlateSequencer;
using Flash.Features.Business.PlateProcessing.Core.TaskSequencer;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Core;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Plates;

/// <summary>
/// Run steps to tasks, a plate's tasks to the operator one at a time in order, abort, and the schedule of
/// two running plates.
/// </summary>
[Collection("Config")]
public class PlateSequencingTests
{
    private static readonly ICSWLogger Logger = new CSWLogger(LogManager.GetLogger(typeof(PlateSequencingTests)));
    private static readonly ServiceProvider Provider = Services();

    public PlateSequencingTests() => Directory.SetCurrentDirectory(AppContext.BaseDirectory);

    private static ServiceProvider Services()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var services = new ServiceCollection();
        services.AddSingleton(Logger);
        services.AddCacheService();
        services.AddMicroplateStore();
        var provider = services.BuildServiceProvider();
        provider.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        return provider;
    }

    /// <summary>Five minutes a step: the thermocycle estimator needs the thermocycler module.</summary>
    private sealed class FixedEstimator : ITaskRunTimeEstimator
    {
        public TimeSpan EstimateExecutionTime<T>(T task) where T : ProgressiveTaskBase => TimeSpan.FromMinutes(5);
    }

    private sealed class Drawer : IModule
    {
        public int ID => 0;
        public string Name => "Drawer1";
        public ModuleType ModuleType => ModuleType.Drawer;
        public ServiceResponseCode ErrorCode => ServiceResponseCode.Success;
        public bool IsFaulted => false;
        public bool Booked => false;
        public ICommand BookedBy { get; set; }
        public event EventHandler OnFaultCleared { add { } remove { } }
        public void SetFault(ServiceResponseCode errorCode) { }
        public void ClearFault() { }
    }

    private static PlateSequencer Plate(string barcode, int slot)
    {
        var reference = Provider.GetRequiredService<IMicroplateReferenceRepository>().GetFirstOrNull(barcode);
        var plate = new PlateSequencer(barcode, reference, ServiceResponseCode.Success, new PlatePositionAtDrawer(new Drawer(), slot), Logger);
        var converter = new RunStepToTaskConverter(new FixedEstimator());
        var steps = new RunStepBase[]
        {
            new ImagingRunStep { Index = 1, ReferenceChannelName = "REF", ImagingChannels = new List<ImagingChannel> { new() { Name = "FAM" } } },
            new ThermocycleRunStep { Index = 0, Cycles = new List<ThermocycleProfileCycling>() }
        };
        plate.SetTasks(steps.Select(s => new RunStepTaskPair(s, converter.Convert(s, plate.PlateInfo))), false);
        return plate;
    }

    [Fact]
    public void RunStepsBecomeTasksThatGoToTheOperatorOneAtATimeInStepOrder()
    {
        var plate = Plate("Q24000123", 0);
        Assert.Equal(2 * 300000, plate.PlateRemainTime);
        Assert.Null(plate.TryDequeueNextTask()); // not asked to run

        Assert.True(plate.RunPlate(0, "operator"));
        var first = plate.TryDequeueNextTask();
        Assert.IsType<ThermocycleTask>(first);
        Assert.Equal(PlateState.Running, plate.ExecutionState);
        Assert.Null(plate.TryDequeueNextTask()); // the first is still at the operator

        first.State = TaskState.Success;
        plate.NotifyTaskStateChanged(first);
        var second = plate.TryDequeueNextTask();
        Assert.IsType<ImagingTask>(second);
        Assert.True(plate.RunSteps[0].IsCompleted);

        second.State = TaskState.Success;
        plate.NotifyTaskStateChanged(second);
        var back = plate.TryDequeueNextTask(); // to its drawer slot
        Assert.IsType<MovePlateTask>(back);
        back.State = TaskState.Ended;
        plate.NotifyTaskStateChanged(back);
        Assert.Null(plate.TryDequeueNextTask());
        Assert.Equal(PlateState.Completed, plate.ExecutionState);
        Assert.Equal(0, plate.PlateRemainTime);
        Assert.False(plate.RunPlate(0, "operator")); // nothing left to do
    }

    [Fact]
    public void AbortWaitsForAStartedTaskAtTheOperatorAndAFailedTaskEndsTheRun()
    {
        var plate = Plate("Q24000123", 0);
        plate.RunPlate(0, "operator");
        var task = plate.TryDequeueNextTask();

        // the operator drops a step it has not started without a report
        plate.AbortPlate(-1);
        Assert.Equal(PlateState.Aborted, plate.ExecutionState);

        // a started step ends the abort when it reports aborted, or finished after all
        foreach (var reported in new[] { TaskState.Aborted, TaskState.Finished })
        {
            plate.ResetPlateState();
            Assert.True(plate.RunPlate(0, "operator"));
            task = plate.TryDequeueNextTask();
            task.State = TaskState.InProgress;
            plate.AbortPlate(-1);
            Assert.Equal(PlateState.Aborting, plate.ExecutionState);
            Assert.Null(plate.TryDequeueNextTask());
            task.State = reported;
            plate.NotifyTaskStateChanged(task);
            Assert.Equal(PlateState.Aborted, plate.ExecutionState);
        }

        plate.ResetPlateState();
        Assert.True(plate.RunPlate(0, "operator"));
        task = plate.TryDequeueNextTask();
        task.State = TaskState.TransportError;
        task.ErrorCode = ServiceResponseCode.General;
        plate.NotifyTaskStateChanged(task);
        Assert.Equal(PlateState.Failed, plate.ExecutionState);
        Assert.Equal(ServiceResponseCode.General, plate.ErrorStatus);
    }

    [Fact]
    public void ScheduleImagesAPlateAsSoonAsItsThermocycleStepEnds()
    {
        var cache = Provider.GetRequiredService<ICacheService>();
        var schedule = new PlatesScheduleEstimatorService(Logger, cache,
            new SchedulerParameters(new PrimerRollerEstimationParameters(cache), new ThermocycleEstimationParameters(cache)));
        var plate = Plate("Q24000123", 0);
        plate.RunPlate(0, "operator");

        schedule.BuildSchedule(new IPlate[] { plate });

        // thermocycle 10..310 s, retrieve from it 25 s, then 300 s imaging with no tick left idle between
        Assert.Equal((310 + 25 + 300) * 1000, schedule.GetEstimatedPlateFinishTime("Q24000123"));
    }

    [Fact]
    public void ScheduleOfTwoRunningPlatesPutsTheLowerPriorityOneLater()
    {
        var cache = Provider.GetRequiredService<ICacheService>();
        var schedule = new PlatesScheduleEstimatorService(Logger, cache,
            new SchedulerParameters(new PrimerRollerEstimationParameters(cache), new ThermocycleEstimationParameters(cache)));
        var first = Plate("Q24000123", 0);
        var second = Plate("Q24000456", 1);
        first.RunPlate(0, "operator");
        second.RunPlate(1, "operator");

        schedule.BuildSchedule(new IPlate[] { second, first });

        var firstEnd = schedule.GetEstimatedPlateFinishTime("Q24000123");
        var secondEnd = schedule.GetEstimatedPlateFinishTime("Q24000456");
        Assert.True(firstEnd >= 300000, $"first plate ends at {firstEnd} ms");
        Assert.True(secondEnd > firstEnd, $"second plate ends at {secondEnd} ms");
    }
}
