using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// A lock or unlock of the task's plate in the Suite.
/// </summary>
public class FlashPlateLock : FlashTaskParamBase, IFlashPlateLock
{
    public FlashPlateLock(SynchronizationTask task) : base(task)
    {
    }

    public string Uuid => GetUuid();

    public SynchronizationActivityEnum SyncActivity => SynchronizationActivity;
}
