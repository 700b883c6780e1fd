using Talbetra.Flash.Driver;

namespace Flash.Storages.Entities.Models;

/// <summary>
/// Firmware update state of a device.
/// </summary>
public class FirmwareUpdateInfo
{
    public int Id { get; set; }
    public DeviceType DeviceType { get; set; }
    public string? FirmwareVersion { get; set; }
    public bool FirmwareUpdateRequired { get; set; }
    public bool? FirmwareUpdateSuccessful { get; set; }
}
