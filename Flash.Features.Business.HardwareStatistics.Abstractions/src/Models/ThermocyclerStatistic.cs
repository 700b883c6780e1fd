namespace Flash.Features.Business.HardwareStatistics.Abstractions.Models;

public class ThermocyclerStatistic : ModuleStatistic
{
    public long ControllerUpTime { get; set; }
    public uint TotalDutyMinutes { get; set; }
    public long StickyPlateSituationsCount { get; set; }
}
