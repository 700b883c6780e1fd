namespace Flash.Features.Business.HardwareStatistics.Abstractions.Models;

public class PrimerRollerStatistic : ModuleStatistic
{
    public long StickyPlateSituationsCount { get; set; }
}
