using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Repositories.Interfaces;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;

/// <summary>
/// Sends one synchronization task of each kind to the Suite.
/// </summary>
public interface ISuiteSynchronizationService
{
    void CheckNotTransferredSynchronizationTasks(IFlashTaskRepository flashTaskRepository, bool isConnectionAvailable);
    Task<bool> ReportAuditTrailTaskAsync(IFlashAuditTrailTask task);
    Task RunFlashImageUploadAsync(IFlashImageToUpload uploadImageTask);
    Task RunFlashImagingNotificationAsync(IFlashImageTransferStateNotification taskNotification);
    Task RunFlashNotificationAsync(IFlashNotification taskNotification);
    Task RunFlashPlateLockAsync(IFlashPlateLock plateLock);
    Task RunFlashPlateToUploadAsync(IFlashPlateToUpload plateToUpload);
    Task RunFlashRegisterInstrumentAsync();
    Task RunFlashScheduledSupportPckgToUploadAsync(IFlashScheduledSupportPckgToUpload scheduledSupportPckgToUpload);
    Task RunUpdateLabwareFilesAsync();
}
