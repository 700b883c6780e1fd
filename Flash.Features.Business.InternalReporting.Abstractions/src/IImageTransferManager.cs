using Flash.DataModel.Suite;

namespace Flash.Features.Business.InternalReporting.Abstractions;

/// <summary>
/// Keeps which plates' images could not be sent to the Suite, for the instrument's error report.
/// </summary>
public interface IImageTransferManager
{
    void ReportTransfer(ImageTransferResult transferResult);
    void ReportStartingImageTransferNotification(NotificationTransferResult notificationTransferResult);
    void ClearImageTransferErrors(bool includingFailedTransfers);
    List<string> GetPlateBarcodesForImageTransferFailed();
    List<string> GetPlateBarcodesForGenericImageTransferError();
    List<string> GetPlateBarcodesForImageTransferNotificationFails();
}
