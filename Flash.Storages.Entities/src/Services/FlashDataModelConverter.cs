using Flash.DataModel.Database.Enums;
using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.LegacyModel;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Services.Interfaces;

namespace Flash.Storages.Entities.Services;

/// <summary>
/// One task class per activity; an activity with none becomes a <see cref="NotSupportedFlashTaskParam"/>.
/// </summary>
public class FlashDataModelConverter : IFlashDataModelConverter
{
    public IFlashTaskParam ConvertSynchronizationTaskToIFlashTaskParam(SynchronizationTask task)
    {
        return task.SynchronizationActivity switch
        {
            SynchronizationActivityEnum.Notification when IsImageTransferState(task) => new FlashImageTransferStateNotification(task),
            SynchronizationActivityEnum.Notification => new FlashNotification(task),
            SynchronizationActivityEnum.PostPlate => new FlashPlateToUpload(task),
            SynchronizationActivityEnum.UploadImage => new FlashImageToUpload(task),
            SynchronizationActivityEnum.LockPlate or SynchronizationActivityEnum.UnlockPlate => new FlashPlateLock(task),
            SynchronizationActivityEnum.RegisterInstrument => new FlashRegisterInstrument(task),
            SynchronizationActivityEnum.ScheduledSupportPackageUpload => new FlashScheduledSupportPckgToUpload(task),
            SynchronizationActivityEnum.AuditTrail => new FlashAuditTrailTask(task),
            SynchronizationActivityEnum.LabwareFiles => new FlashLabwareFilesSynchronization(task),
            _ => new NotSupportedFlashTaskParam(task.Id, task.SynchronizationActivity, task.RunStepId, task.CreatedDate)
        };
    }

    public IEnumerable<ISynchronizationQuery> ConvertSynchronizationTasksToISynchronizationQuery(IEnumerable<SynchronizationTask> tasks)
    {
        return tasks.Select(t => new SynchronizationQuery(t)).ToList();
    }

    private static bool IsImageTransferState(SynchronizationTask task) =>
        task.Parameter1 is nameof(NotificationStatus.IMAGE_TRANSFER_STARTED) or nameof(NotificationStatus.IMAGE_TRANSFER_COMPLETED);
}
