namespace Flash.Features.Business.HardwareStatistics.Abstractions;

public interface IThermocyclerStatisticsService : IModulesStatistics
{
    void IncrementStickyPlateSituationsCount();

    /// <summary>
    /// Sets the controller's up time from its duty counter (minutes).
    /// </summary>
    void UpdateControllerUpTime(uint cyclerDutyMinutes);

    /// <summary>
    /// Sets the total duty minutes from the controller's duty counter.
    /// </summary>
    void UpdateTotalDutyMinutes(uint cyclerDutyMinutes);
}
