namespace Flash.Driver;

/// <summary>
/// Starts and stops the instrument bus.
/// </summary>
public interface IInstrumentFunctionLifecycleService
{
    /// <summary>
    /// Initializes the instrument function; true when it is ready (also when it already was).
    /// </summary>
    bool Initialize();

    void Shutdown();
}
