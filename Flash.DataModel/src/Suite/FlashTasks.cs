/*
 * Holds the outcome types for image and notification transfers, each tied to a plate uuid and
 * barcode. Also holds NotSupportedFlashTaskParam, an IFlashTaskParam that carries only an id, a
 * run step id, a creation date and a synchronization activity.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Database.Enums;

namespace Flash.DataModel.Suite
{
    public class ImageTransferResult
    {
        public ImageTransferResult(ServiceResponseCode code, string uuid, string barcode, int imageNumber)
        {
            Uuid = uuid;
            Code = code;
            Barcode = barcode;
            ImageNumber = imageNumber;
        }

        public int ImageNumber { get; }
        /// <summary>
        /// Code is the only settable member here; the uuid, barcode and image number are fixed once
        /// constructed.
        /// </summary>
        public ServiceResponseCode Code { get; set; }
        public string Barcode { get; }
        public string Uuid { get; }
    }

    public class NotificationTransferResult
    {
        public NotificationTransferResult(bool isSuccessful, string uuid, string barcode)
        {
            IsSuccessful = isSuccessful;
            Uuid = uuid;
            Barcode = barcode;
        }

        public bool IsSuccessful { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns the parsed
        /// status.
        /// </summary>
        public NotificationStatus? NotificationStatus { get; set; }
        public string Barcode { get; }
        public string Uuid { get; }
    }

    [ExcludeFromCodeCoverage]
    public class NotSupportedFlashTaskParam : IFlashTaskParam
    {
        private readonly int _id;
        private readonly int _runStepId;
        private readonly DateTime _createdDate;

        public NotSupportedFlashTaskParam(int id, SynchronizationActivityEnum synchronizationActivity, int runStepId,
            DateTime createdDate)
        {
            _id = id;
            _runStepId = runStepId;
            _createdDate = createdDate;
            SynchronizationActivity = synchronizationActivity;
        }

        public SynchronizationActivityEnum SynchronizationActivity { get; }

        public int Counter
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Converts to UTC before formatting; ToUniversalTime treats a DateTime of Unspecified kind
        /// as local time.
        /// </summary>
        public string GetCreatedDateUTC(string format)
        {
            return _createdDate.ToUniversalTime().ToString(format);
        }

        public int GetId()
        {
            return _id;
        }

        public int GetRunStepId()
        {
            return _runStepId;
        }

        public string GetUuid()
        {
            return null;
        }

        public void SetId(int id)
        {
            throw new NotImplementedException();
        }
    }
}
