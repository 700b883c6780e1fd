namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// What a task's owner does when its transfer is retried later or given up.
/// </summary>
public interface IFlashTaskAction
{
    Action OnRetryTask { get; set; }
    Action OnCancelTask { get; set; }
}
