using Flash.DataModel.Database.Enums;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.Bridges;

/// <summary>
/// Turns what happens to plates on the instrument into synchronization tasks for the Suite.
/// </summary>
public interface IRepositoryBridge
{
    Task SavePlateAsync(FlashPlateInfo plateInfo);

    void NotifyPlateAdded(FlashPlateInfo plateInfo);

    void NotifyPlateRemoved(FlashPlateInfo plateInfo);

    void NotifyPlateStateChanged(FlashPlateInfo plateInfo);

    void NotifyRunStepStateChanged(FlashPlateInfo plateInfo, RunStepBase runStep);

    Task NotifyImageTransferStateAsync(string barcode, string uuid, int runStepIndex, bool isCompleted, long notTransferredImages);

    /// <summary>The waiting task of the activity, queued first if there is none.</summary>
    Task<SynchronizationTask> AssureOneSynchronizationTaskInRepository(SynchronizationActivityEnum synchronizationActivity);
}
