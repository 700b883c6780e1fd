using Flash.DataModel.Database.Enums;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.DataModel.Tasks;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Entities.Bridges;

/// <summary>
/// Saves the plate and queues its notifications (Parameter1 = status) and plate posts (Parameter1 = JSON);
/// each call in its own database scope. The plain calls log a failure instead of throwing.
/// </summary>
public class RepositoryBridge : IRepositoryBridge
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ICSWLogger _logger;

    public RepositoryBridge(IServiceScopeFactory scopeFactory, ICSWLogger logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public async Task SavePlateAsync(FlashPlateInfo plateInfo)
    {
        using var scope = _scopeFactory.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>().SavePlateAsync(plateInfo);
    }

    public void NotifyPlateAdded(FlashPlateInfo plateInfo) =>
        Queue(plateInfo, SynchronizationActivityEnum.Notification, nameof(NotificationStatus.LOADED));

    public void NotifyPlateRemoved(FlashPlateInfo plateInfo) =>
        Queue(plateInfo, SynchronizationActivityEnum.Notification, nameof(NotificationStatus.REMOVED_FROM_INSTRUMENT));

    public void NotifyPlateStateChanged(FlashPlateInfo plateInfo)
    {
        NotificationStatus? status = plateInfo.PlateStatus switch
        {
            PlateState.Running => NotificationStatus.RUN_STARTED,
            PlateState.Completed => NotificationStatus.RUN_COMPLETED,
            PlateState.Aborted or PlateState.Canceled or PlateState.Error => NotificationStatus.RUN_STOPPED,
            _ => null
        };

        if (status.HasValue)
        {
            Queue(plateInfo, SynchronizationActivityEnum.Notification, status.Value.ToString());
        }
    }

    public void NotifyRunStepStateChanged(FlashPlateInfo plateInfo, RunStepBase runStep)
    {
        var started = runStep.Status == TaskState.Running;
        NotificationStatus? status = (runStep.GetTaskProfileType(), started || runStep.Status == TaskState.Completed) switch
        {
            (_, false) => null,
            (TaskProfileTypeEnum.PrimingRolling or TaskProfileTypeEnum.PrTasks, _) =>
                started ? NotificationStatus.PRIMING_STARTED : NotificationStatus.PRIMING_COMPLETED,
            (TaskProfileTypeEnum.Thermocycling or TaskProfileTypeEnum.TcTasks, _) =>
                started ? NotificationStatus.CYCLING_STARTED : NotificationStatus.CYCLING_COMPLETED,
            _ => started ? NotificationStatus.IMAGING_STARTED : NotificationStatus.IMAGING_COMPLETED
        };

        if (status.HasValue)
        {
            Queue(plateInfo, SynchronizationActivityEnum.Notification, status.Value.ToString(), runStep.Index);
        }

        Queue(plateInfo, SynchronizationActivityEnum.PostPlate, JsonConvert.SerializeObject(plateInfo), runStep.Index);
    }

    public async Task NotifyImageTransferStateAsync(string barcode, string uuid, int runStepIndex, bool isCompleted,
        long notTransferredImages)
    {
        using var scope = _scopeFactory.CreateScope();
        var plateId = await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>()
            .SavePlateAsync(new FlashPlateInfo { Uuid = uuid, Barcode = barcode });
        await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().CreateAsync(new SynchronizationTask
        {
            FlashPlateId = plateId,
            SynchronizationActivity = SynchronizationActivityEnum.Notification,
            SynchronizationStatus = SynchronizationStatusEnum.Queued,
            RunStepId = runStepIndex,
            Parameter1 = (isCompleted ? NotificationStatus.IMAGE_TRANSFER_COMPLETED : NotificationStatus.IMAGE_TRANSFER_STARTED).ToString(),
            Parameter2 = notTransferredImages.ToString()
        });
    }

    public async Task<SynchronizationTask> AssureOneSynchronizationTaskInRepository(SynchronizationActivityEnum synchronizationActivity)
    {
        using var scope = _scopeFactory.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<FlashDbContext>();
        var waiting = await dbContext.SynchronizationTasks.FirstOrDefaultAsync(t =>
            t.SynchronizationActivity == synchronizationActivity
            && (t.SynchronizationStatus == SynchronizationStatusEnum.Queued
                || t.SynchronizationStatus == SynchronizationStatusEnum.NotStarted));

        return waiting ?? await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().CreateAsync(
            new SynchronizationTask
            {
                SynchronizationActivity = synchronizationActivity,
                SynchronizationStatus = SynchronizationStatusEnum.Queued,
                RunStepId = -1
            });
    }

    private void Queue(FlashPlateInfo plateInfo, SynchronizationActivityEnum activity, string parameter, int runStepId = -1)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var plateId = scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>()
                .SavePlateAsync(plateInfo).GetAwaiter().GetResult();
            scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().CreateAsync(new SynchronizationTask
            {
                FlashPlateId = plateId,
                SynchronizationActivity = activity,
                SynchronizationStatus = SynchronizationStatusEnum.Queued,
                RunStepId = runStepId,
                Parameter1 = parameter
            }).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            _logger.LogError($"{activity} {parameter} of plate {plateInfo.Uuid} not queued", e);
        }
    }
}
