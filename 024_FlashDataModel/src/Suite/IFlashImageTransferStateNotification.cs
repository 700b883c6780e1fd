namespace Flash.DataModel.Suite;

/// <summary>
/// A notification of the start or end of a plate's image transfer.
/// </summary>
public interface IFlashImageTransferStateNotification : IFlashNotification
{
}
