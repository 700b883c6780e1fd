namespace Flash.Features.Business.HardwareStatistics.Abstractions;

/// <summary>
/// Usage statistics of the imager; its hi-power LED reports on/off cycles and up-time.
/// </summary>
public interface IImagerStatisticsService : IModulesStatistics
{
    void IncrementOnOffLedCycle();

    void UpdateLedUpTime();
}
