namespace Flash.Features.LowLevel.AutoFocus.Core.Enums;

public enum BestFocusResult
{
    FailNotInitialized,
    NotEnoughSamples,
    IncreasingSlope,
    DecreasingSlope,
    PeakDetected,
    SimulationDetected
}
