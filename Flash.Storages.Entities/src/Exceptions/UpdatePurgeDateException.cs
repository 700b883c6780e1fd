namespace Flash.Storages.Entities.Exceptions;

/// <summary>
/// The purge date of a synchronization task could not be saved (no such row).
/// </summary>
public class UpdatePurgeDateException : Exception
{
    public UpdatePurgeDateException(string message) : base(message)
    {
    }
}
