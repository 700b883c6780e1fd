using Flash.DataModel.Suite;

namespace Flash.Storages.Entities.Repositories.Interfaces;

/// <summary>
/// The queued synchronization tasks as the tasks the synchronizers run.
/// </summary>
public interface IFlashTaskRepository
{
    IEnumerable<IFlashAuditTrailTask> GetAllQueuedAuditTrailTasks();

    bool HasPendingUnlockTasks(string plateUuid);
}
