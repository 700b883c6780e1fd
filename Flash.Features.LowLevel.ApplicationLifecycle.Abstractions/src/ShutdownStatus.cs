namespace Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;

/// <summary>
/// Whether the instrument has begun to shut down.
/// </summary>
public static class ShutdownStatus
{
    private static volatile bool _isInstrumentShuttingDown;

    public static bool IsInstrumentShuttingDown => _isInstrumentShuttingDown;

    public static void SetShutdownStarted()
    {
        _isInstrumentShuttingDown = true;
    }
}
