using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.LegacyModel;
using Flash.Storages.Entities.Repositories.Interfaces;

namespace Flash.Storages.Entities.Repositories;

/// <inheritdoc />
public class FlashTaskRepository : IFlashTaskRepository
{
    private readonly FlashDbContext _dbContext;

    public FlashTaskRepository(FlashDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public IEnumerable<IFlashAuditTrailTask> GetAllQueuedAuditTrailTasks()
    {
        return _dbContext.SynchronizationTasks
            .Where(t => t.SynchronizationActivity == SynchronizationActivityEnum.AuditTrail
                        && t.SynchronizationStatus == SynchronizationStatusEnum.Queued)
            .OrderBy(t => t.Id)
            .ToList()
            .Select(t => new FlashAuditTrailTask(t))
            .ToList();
    }

    public bool HasPendingUnlockTasks(string plateUuid)
    {
        return _dbContext.SynchronizationTasks.Any(t =>
            t.FlashPlate != null && t.FlashPlate.Uuid == plateUuid
            && t.SynchronizationActivity == SynchronizationActivityEnum.UnlockPlate
            && (t.SynchronizationStatus == SynchronizationStatusEnum.Queued
                || t.SynchronizationStatus == SynchronizationStatusEnum.NotStarted));
    }
}
