using Flash.DataModel.Database.Enums;

namespace Flash.DataModel.Suite;

/// <summary>
/// A task queued for synchronisation with the Suite.
/// </summary>
public interface IFlashTaskParam
{
    SynchronizationActivityEnum SynchronizationActivity { get; }
    int Counter { get; set; }
    string GetCreatedDateUTC(string format);
    int GetId();
    int GetRunStepId();
    string GetUuid();
    void SetId(int id);
}
