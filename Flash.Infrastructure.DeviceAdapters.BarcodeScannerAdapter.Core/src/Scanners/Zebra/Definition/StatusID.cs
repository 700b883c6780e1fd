namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Status codes of the CoreScanner library (Zebra Scanner SDK error/status table).
    /// </summary>
    public enum StatusID
    {
        STATUS_SUCCESS = 0,
        StatusOk = STATUS_SUCCESS,
        StatusError = 1,
        StatusErrorAlreadyOpened = 200,
        StatusErrorAlreadyClosed = 201
    }
}
