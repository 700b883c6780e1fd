/*
 * Topic names as string constants, each spelled exactly like its member, so nameof(BusTopic.X)
 * gives the same text as BusTopic.X. Being const, the values are compiled into every assembly that
 * uses them, so a changed value reaches those assemblies only when they are rebuilt.
 */
namespace Flash.DataModel
{
    public static class BusTopic
    {
        public const string CertificateStatusReceived = "CertificateStatusReceived";
        public const string DrawerHomeOperationCompleted = "DrawerHomeOperationCompleted";
        public const string DrawerHomeOperationStarted = "DrawerHomeOperationStarted";
        public const string DrawerOperationCompleted = "DrawerOperationCompleted";
        public const string DrawerOperationStarted = "DrawerOperationStarted";
        public const string GeneralErrorOrWarningMessage = "GeneralErrorOrWarningMessage";
        public const string HandCalibrationOnAxisStartEnd = "HandCalibrationOnAxisStartEnd";
        public const string OnDownloadSupportPackageStartEnd = "OnDownloadSupportPackageStartEnd";
        public const string NorvoLioIsDown = "NorvoLioIsDown";
        public const string ScanBarcodeOperation = "ScanBarcodeOperation";
        public const string InstrumentTestReport = "InstrumentTestReport";
        public const string SetInstrumentIsRebooting = "SetInstrumentIsRebooting";
        public const string FlashPlateInfoUpdate = "FlashPlateInfoUpdate";
        public const string FlashPlatesTimeEstimationsUpdate = "FlashPlatesTimeEstimationsUpdate";
        public const string SetInstrumentRemoteConnection = "SetInstrumentRemoteConnection";
        public const string ErrorClearing = "ErrorClearing";
        public const string ErrorClearingException = "ErrorClearingException";
    }
}
