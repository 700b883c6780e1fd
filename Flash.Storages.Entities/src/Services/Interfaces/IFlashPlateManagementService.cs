namespace Flash.Storages.Entities.Services.Interfaces;

/// <summary>
/// Keeps the plates' state in the Suite in line with the instrument.
/// </summary>
public interface IFlashPlateManagementService
{
    /// <summary>
    /// Queues an unlock for each plate still locked in the Suite (its last lock task is a lock) with none
    /// queued; returns the new tasks' ids.
    /// </summary>
    Task<IReadOnlyList<int>> CreatePlateExperimentCleanUpSynchronizationTasksAsync();
}
