namespace Flash.Features.LowLevel.TimeSynchronization.Abstractions;

/// <summary>
/// Keeps the instrument's time in line with the Suite host's.
/// </summary>
public interface ITimeSynchronizationHelper
{
    void ConfigureNtpService();
    void SynchronizeTimeWithSuite();
}
