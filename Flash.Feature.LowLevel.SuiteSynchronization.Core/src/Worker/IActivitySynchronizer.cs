using Flash.DataModel.Suite;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker;

/// <summary>
/// Works through the queue of synchronization tasks while the Suite is connected.
/// </summary>
public interface IActivitySynchronizer
{
    /// <summary>Processes the queued tasks once; false when there was nothing to do or no Suite.</summary>
    Task<bool> RunAsync(CancellationToken cancellationToken);

    Task ProcessTaskImmediatelyAsync(IFlashTaskParam task);
}
