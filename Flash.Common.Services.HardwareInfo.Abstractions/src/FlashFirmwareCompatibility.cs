using System.Collections.Generic;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// Content of FlashFirmwareCompatibility.json: which hardware versions each firmware runs on.
/// </summary>
public class FlashFirmwareCompatibility
{
    public List<FlashFirmwareVersion> FlashFirmwareVersions { get; set; } = new();
}
