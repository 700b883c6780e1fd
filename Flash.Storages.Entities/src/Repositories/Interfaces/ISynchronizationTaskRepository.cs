using Flash.DataModel.Database.Enums;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.Repositories.Interfaces;

/// <summary>
/// The synchronization tasks queued for the Suite.
/// </summary>
public interface ISynchronizationTaskRepository
{
    Task<SynchronizationTask> CreateAsync(SynchronizationTask synchronizationTask);

    Task ChangeStateAsync(int id, SynchronizationStatusEnum status);

    /// <summary>Increments the task's counter; returns the counter before.</summary>
    Task<int> UpdateCounterAsync(int id);

    Task<List<SynchronizationTask>> GetProcessedTasksAsync();

    Task<List<SynchronizationTask>> GetUnpurgedTasksAsync();

    Task<List<SynchronizationTask>> GetSynchronizationTasksByIdAsync(IEnumerable<int> ids);

    Task<int> GetCancelledImageTransferCountAsync(int flashPlateId, int runStepId);

    Task<int> GetProcessedImageTransferCountAsync(int flashPlateId, int runStepId);

    Task<int> GetScheduledSupportPackageUploadTasksCountAsync();

    Task<bool> AnyTasksBesideUnlockLeftInQueueAsync(string plateUuid);

    bool HasPlateUnlockOrQueuedTasks(string plateUuid);
}
