namespace Flash.DataModel.Database.Interface;

/// <summary>
/// A synchronization task as the cleaners read it: its file, activity, state and plate.
/// </summary>
public interface ISynchronizationQuery
{
    int Id { get; }
    string Path { get; }
    int SynchronizationActivityId { get; }
    int SynchronizationStatusId { get; }
    string PlateBarcode { get; }
    string PlateUuid { get; }
    int RunStepId { get; }
}
