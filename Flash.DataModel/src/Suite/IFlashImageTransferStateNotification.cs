namespace Flash.DataModel.Suite;

/// <summary>
/// Notification that the image transfer of a plate starts (IsCompleted false) or ended.
/// </summary>
public interface IFlashImageTransferStateNotification : IFlashNotification
{
    bool IsCompleted { get; }
}
