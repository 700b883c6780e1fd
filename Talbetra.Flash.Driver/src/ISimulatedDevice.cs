namespace Talbetra.Flash.Driver;

/// <summary>
/// Marks a device implementation that simulates the hardware.
/// </summary>
public interface ISimulatedDevice
{
    bool IsSimulatedDevice { get; }
}
