namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// ExecCommand opcodes of the Zebra Scanner SDK.
    /// </summary>
    public enum ScannerCommand : uint
    {
        CmdRegisterForEvents = 1001,
        CmdDevicePullTrigger = 2011,
        CmdDeviceReleaseTrigger = 2012,
        CmdRsmAttrSet = 5004,
        CmdDeviceSwitchHostMode = 6200
    }
}
