using Flash.DataModel.Profile;

namespace Flash.Features.Business.HardwareStatistics.Abstractions;

public interface IImagerStatisticsService : IModulesStatistics
{
    void IncrementFilterUsage(OpticalFilter ledFilter, OpticalFilter cameraFilter);

    /// <summary>
    /// Counts one switching on of the LED.
    /// </summary>
    void IncrementOnOffLedCycle();

    /// <summary>
    /// Adds one tick of the LED duty timer (100 ms) to the LED up time.
    /// </summary>
    void UpdateLedUpTime();
}
