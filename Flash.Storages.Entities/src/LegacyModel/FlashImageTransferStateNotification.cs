using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// The notification of the start (IMAGE_TRANSFER_STARTED) or end (IMAGE_TRANSFER_COMPLETED) of an image transfer.
/// </summary>
public class FlashImageTransferStateNotification : FlashNotification, IFlashImageTransferStateNotification
{
    public FlashImageTransferStateNotification(SynchronizationTask task) : base(task)
    {
    }
}
