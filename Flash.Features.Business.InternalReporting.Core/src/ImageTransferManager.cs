using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Suite;
using Flash.Features.Business.InternalReporting.Abstractions;

namespace Flash.Features.Business.InternalReporting.Core
{
    /// <summary>
    /// Image transfer state per plate image: a sent image clears its error; a cancelled transfer
    /// (Err_ImagingTaskFailedToTransfer) counts as failed, any other error as a transfer still to be retried.
    /// A failed start-of-transfer notification is kept per plate until one succeeds.
    /// </summary>
    public class ImageTransferManager : IImageTransferManager
    {
        private readonly ConcurrentDictionary<(string Uuid, int ImageNumber), ImageTransferResult> _errors = new();
        private readonly ConcurrentDictionary<string, string> _notificationFails = new();

        public void ReportTransfer(ImageTransferResult transferResult)
        {
            var key = (transferResult.Uuid, transferResult.ImageNumber);
            if (transferResult.Code == ServiceResponseCode.Success)
            {
                _errors.TryRemove(key, out _);
            }
            else
            {
                _errors[key] = transferResult;
            }
        }

        public void ReportStartingImageTransferNotification(NotificationTransferResult notificationTransferResult)
        {
            if (notificationTransferResult.IsSuccessful)
            {
                _notificationFails.TryRemove(notificationTransferResult.Uuid, out _);
            }
            else
            {
                _notificationFails[notificationTransferResult.Uuid] = notificationTransferResult.Barcode;
            }
        }

        public void ClearImageTransferErrors(bool includingFailedTransfers)
        {
            foreach (var error in _errors.Where(e => includingFailedTransfers || !IsFailed(e.Value)).ToList())
            {
                _errors.TryRemove(error.Key, out _);
            }

            if (includingFailedTransfers)
            {
                _notificationFails.Clear();
            }
        }

        public List<string> GetPlateBarcodesForImageTransferFailed() =>
            _errors.Values.Where(IsFailed).Select(e => e.Barcode).Distinct().ToList();

        public List<string> GetPlateBarcodesForGenericImageTransferError() =>
            _errors.Values.Where(e => !IsFailed(e)).Select(e => e.Barcode).Distinct().ToList();

        public List<string> GetPlateBarcodesForImageTransferNotificationFails() => _notificationFails.Values.Distinct().ToList();

        private static bool IsFailed(ImageTransferResult result) => result.Code == ServiceResponseCode.Err_ImagingTaskFailedToTransfer;
    }
}
