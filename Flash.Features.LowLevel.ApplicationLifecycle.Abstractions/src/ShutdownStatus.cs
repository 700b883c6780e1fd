namespace Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;

/// <summary>
/// Whether the program has started shutting the instrument down (set once by the application finalizer).
/// </summary>
public static class ShutdownStatus
{
    private static volatile bool _isInstrumentShuttingDown;

    public static bool IsInstrumentShuttingDown => _isInstrumentShuttingDown;

    public static void SetShutdownStarted() => _isInstrumentShuttingDown = true;
}
