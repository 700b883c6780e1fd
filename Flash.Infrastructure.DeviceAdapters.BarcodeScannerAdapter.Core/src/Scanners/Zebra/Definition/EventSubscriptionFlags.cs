namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Event ids a client registers for with CmdRegisterForEvents.
    /// </summary>
    public enum EventSubscriptionFlags
    {
        SubscribeBarcode = 1,
        SubscribeImage = 2,
        SubscribeVideo = 4,
        SubscribeRmd = 8,
        SubscribePnp = 16,
        SubscribeNotification = 32
    }
}
