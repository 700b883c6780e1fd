using System.Collections.Generic;
using Talbetra.Flash.Driver;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// A firmware and the devices and hardware versions it is compatible with.
/// </summary>
public class FlashFirmwareVersion
{
    public List<DeviceType> CompatibleDeviceId { get; set; } = new();

    public List<int> CompatibleHardwareVersion { get; set; } = new();
}
