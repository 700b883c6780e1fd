using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;

namespace Flash.Storages.Entities.Repositories.Interfaces;

/// <summary>
/// The waiting (not started or queued) synchronization tasks as the tasks the synchronizers run, oldest first.
/// </summary>
public interface IFlashTaskRepository
{
    IEnumerable<IFlashTaskParam> GetAllQueuedTasksWithoutAuditTrail();

    IEnumerable<IFlashImageToUpload> GetAllQueuedImageFlashTasks();

    IEnumerable<IFlashAuditTrailTask> GetAllQueuedAuditTrailTasks();

    bool HasPendingUnlockTasks(string plateUuid);
}
