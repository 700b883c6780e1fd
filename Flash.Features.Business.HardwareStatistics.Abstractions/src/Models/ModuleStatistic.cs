using System;

namespace Flash.Features.Business.HardwareStatistics.Abstractions.Models;

/// <summary>
/// Usage figures a module keeps in its settings file.
/// </summary>
public class ModuleStatistic
{
    public long UsageCount { get; set; }
    public DateTime? CalibrationDate { get; set; }
    public long UpTime { get; set; }
}
