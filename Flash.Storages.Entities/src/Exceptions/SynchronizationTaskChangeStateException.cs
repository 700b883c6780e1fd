namespace Flash.Storages.Entities.Exceptions;

/// <summary>
/// The state of a synchronization task could not be saved (no such row).
/// </summary>
public class SynchronizationTaskChangeStateException : Exception
{
    public SynchronizationTaskChangeStateException(string message) : base(message)
    {
    }
}
