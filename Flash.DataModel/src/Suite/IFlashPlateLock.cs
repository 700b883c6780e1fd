using Flash.DataModel.Database.Enums;

namespace Flash.DataModel.Suite;

/// <summary>
/// A lock or unlock of a plate queued for the Suite.
/// </summary>
public interface IFlashPlateLock : IFlashTaskParam
{
    string Uuid { get; }
    SynchronizationActivityEnum SyncActivity { get; }
}
