using Flash.DataModel.Database.Enums;
using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Flash.Storages.Entities.Repositories;

/// <inheritdoc />
public class FlashTaskRepository : IFlashTaskRepository
{
    private readonly FlashDbContext _dbContext;
    private readonly IFlashDataModelConverter _converter;

    public FlashTaskRepository(FlashDbContext dbContext, IFlashDataModelConverter converter)
    {
        _dbContext = dbContext;
        _converter = converter;
    }

    public IEnumerable<IFlashTaskParam> GetAllQueuedTasksWithoutAuditTrail() =>
        Waiting(t => t.SynchronizationActivity != SynchronizationActivityEnum.AuditTrail).ToList();

    public IEnumerable<IFlashImageToUpload> GetAllQueuedImageFlashTasks() =>
        Waiting(t => t.SynchronizationActivity == SynchronizationActivityEnum.UploadImage).Cast<IFlashImageToUpload>().ToList();

    public IEnumerable<IFlashAuditTrailTask> GetAllQueuedAuditTrailTasks() =>
        Waiting(t => t.SynchronizationActivity == SynchronizationActivityEnum.AuditTrail).Cast<IFlashAuditTrailTask>().ToList();

    public bool HasPendingUnlockTasks(string plateUuid)
    {
        return _dbContext.SynchronizationTasks.Any(t =>
            t.FlashPlate != null && t.FlashPlate.Uuid == plateUuid
            && t.SynchronizationActivity == SynchronizationActivityEnum.UnlockPlate
            && (t.SynchronizationStatus == SynchronizationStatusEnum.Queued
                || t.SynchronizationStatus == SynchronizationStatusEnum.NotStarted));
    }

    private IEnumerable<IFlashTaskParam> Waiting(System.Linq.Expressions.Expression<Func<SynchronizationTask, bool>> filter)
    {
        return _dbContext.SynchronizationTasks
            .Include(t => t.FlashPlate)
            .Where(t => t.SynchronizationStatus == SynchronizationStatusEnum.Queued
                        || t.SynchronizationStatus == SynchronizationStatusEnum.NotStarted)
            .Where(filter)
            .OrderBy(t => t.Id)
            .AsEnumerable()
            .Select(_converter.ConvertSynchronizationTaskToIFlashTaskParam);
    }
}
