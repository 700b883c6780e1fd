using Flash.DataModel.Database.Enums;
using Flash.Storages.Entities.Exceptions;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities.Repositories;

/// <inheritdoc />
public class SynchronizationTaskRepository : ISynchronizationTaskRepository
{
    private static readonly SynchronizationStatusEnum[] WaitingStates =
        { SynchronizationStatusEnum.NotStarted, SynchronizationStatusEnum.Queued };

    private static readonly SynchronizationStatusEnum[] CancelledStates =
        { SynchronizationStatusEnum.NotFinishedInTime, SynchronizationStatusEnum.TaskAborted };

    private readonly FlashDbContext _dbContext;

    public SynchronizationTaskRepository(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<SynchronizationTask> CreateAsync(SynchronizationTask synchronizationTask)
    {
        await _dbContext.SynchronizationTasks.AddAsync(synchronizationTask);
        await _dbContext.SaveChangesAsync();
        return synchronizationTask;
    }

    public async Task ChangeStateAsync(int id, SynchronizationStatusEnum status)
    {
        var task = await _dbContext.SynchronizationTasks.FindAsync(id)
                   ?? throw new SynchronizationTaskChangeStateException($"No synchronization task with id {id}");

        task.SynchronizationStatus = status;
        if (status == SynchronizationStatusEnum.TaskPurged)
        {
            task.PurgeDate = DateTime.UtcNow;
        }

        await _dbContext.SaveChangesAsync();
    }

    public async Task<int> UpdateCounterAsync(int id)
    {
        var task = await _dbContext.SynchronizationTasks.FindAsync(id)
                   ?? throw new SynchronizationTaskChangeStateException($"No synchronization task with id {id}");

        var counterBefore = task.Counter++;
        await _dbContext.SaveChangesAsync();
        return counterBefore;
    }

    public Task<List<SynchronizationTask>> GetProcessedTasksAsync()
    {
        return Query().Where(t => t.SynchronizationStatus == SynchronizationStatusEnum.TransferredToServer
                                  || CancelledStates.Contains(t.SynchronizationStatus))
            .ToListAsync();
    }

    public Task<List<SynchronizationTask>> GetUnpurgedTasksAsync()
    {
        return Query().Where(t => t.SynchronizationStatus != SynchronizationStatusEnum.TaskPurged).ToListAsync();
    }

    public Task<List<SynchronizationTask>> GetSynchronizationTasksByIdAsync(IEnumerable<int> ids)
    {
        var idList = ids.ToList();
        return Query().Where(t => idList.Contains(t.Id)).ToListAsync();
    }

    public Task<int> GetCancelledImageTransferCountAsync(int flashPlateId, int runStepId)
    {
        return ImageTransfers(flashPlateId, runStepId).CountAsync(t => CancelledStates.Contains(t.SynchronizationStatus));
    }

    public Task<int> GetProcessedImageTransferCountAsync(int flashPlateId, int runStepId)
    {
        return ImageTransfers(flashPlateId, runStepId)
            .CountAsync(t => t.SynchronizationStatus == SynchronizationStatusEnum.TransferredToServer);
    }

    public Task<int> GetScheduledSupportPackageUploadTasksCountAsync()
    {
        return _dbContext.SynchronizationTasks.CountAsync(t =>
            t.SynchronizationActivity == SynchronizationActivityEnum.SupportPackageUpload
            && WaitingStates.Contains(t.SynchronizationStatus));
    }

    public Task<bool> AnyTasksBesideUnlockLeftInQueueAsync(string plateUuid)
    {
        return WaitingOfPlate(plateUuid)
            .AnyAsync(t => t.SynchronizationActivity != SynchronizationActivityEnum.UnlockPlate);
    }

    public bool HasPlateUnlockOrQueuedTasks(string plateUuid)
    {
        return WaitingOfPlate(plateUuid).Any();
    }

    private IQueryable<SynchronizationTask> Query() => _dbContext.SynchronizationTasks.Include(t => t.FlashPlate);

    private IQueryable<SynchronizationTask> ImageTransfers(int flashPlateId, int runStepId) =>
        _dbContext.SynchronizationTasks.Where(t => t.FlashPlateId == flashPlateId && t.RunStepId == runStepId
                                                   && t.SynchronizationActivity == SynchronizationActivityEnum.ImageTransfer);

    private IQueryable<SynchronizationTask> WaitingOfPlate(string plateUuid) =>
        _dbContext.SynchronizationTasks.Where(t => t.FlashPlate != null && t.FlashPlate.Uuid == plateUuid
                                                   && WaitingStates.Contains(t.SynchronizationStatus));
}
