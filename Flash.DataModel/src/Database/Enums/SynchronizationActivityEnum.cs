/*
 * Synchronization activity codes in BaseEnum's SynchronizationActivity block (5000). The values
 * skip from 5002 to 5004. Each alias below is given its target's value and repeats its target's
 * Description text.
 */
using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    public enum SynchronizationActivityEnum
    {
        [Description("Notification")]
        Notification = 5001,
        [Description("PostPlate")]
        PostPlate = 5002,
        [Description("UploadImage")]
        UploadImage = 5004,
        [Description("LockPlate")]
        LockPlate = 5005,
        [Description("UnlockPlate")]
        UnlockPlate = 5006,
        [Description("RegisterInstrument")]
        RegisterInstrument = 5007,
        [Description("ScheduleSupportPackageUpload")]
        ScheduledSupportPackageUpload = 5008,
        [Description("AuditTrail")]
        AuditTrail = 5009,
        [Description("LabwareFiles")]
        LabwareFiles = 5010,

        // Names callers use for the activities above.
        [Description("RegisterInstrument")]
        RegisterToSuite = RegisterInstrument,
        [Description("LabwareFiles")]
        GetLabwareFiles = LabwareFiles,
        [Description("LockPlate")]
        LockPlateToSuite = LockPlate,
        [Description("UnlockPlate")]
        UnlockPlateToSuite = UnlockPlate,
        /// <summary>
        /// Aliases share the underlying value, so a stored 5005 can't be told apart as LockPlate,
        /// LockPlateToSuite or PlateLock. Enum.ToString on it may print any one of those names.
        /// </summary>
        [Description("LockPlate")]
        PlateLock = LockPlate,
        [Description("UnlockPlate")]
        PlateUnlock = UnlockPlate,
        [Description("UploadImage")]
        ImageTransfer = UploadImage,
        [Description("ScheduleSupportPackageUpload")]
        SupportPackageUpload = ScheduledSupportPackageUpload,
    }
}
