using System.Collections.Generic;

namespace Flash.Features.Business.HardwareStatistics.Abstractions.Models;

public class ImagerStatistic : ModuleStatistic
{
    public long LedOnOffCycles { get; set; }
    public long LedUpTime { get; set; }

    /// <summary>
    /// Images taken per filter pair, keyed "led/camera".
    /// </summary>
    public Dictionary<string, long> FilterUsage { get; set; } = new();
}
