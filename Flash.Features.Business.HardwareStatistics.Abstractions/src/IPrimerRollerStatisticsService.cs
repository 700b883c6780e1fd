namespace Flash.Features.Business.HardwareStatistics.Abstractions;

public interface IPrimerRollerStatisticsService : IModulesStatistics
{
    /// <summary>
    /// Adds seconds of motor duty to the module's up time.
    /// </summary>
    void UpdateUpTime(long seconds);
}
