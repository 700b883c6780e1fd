namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Events the CoreScanner library reports through a registered XmlResponseHandler.
    /// </summary>
    public enum ScannerRandomEventID
    {
        EventBarcode = 1,
        EventAppDisconnect = 2
    }
}
