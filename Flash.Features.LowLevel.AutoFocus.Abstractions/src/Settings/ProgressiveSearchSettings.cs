namespace Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;

/// <summary>
/// Step-by-step search around the expected focus: it starts PositionShift (or PositionShiftExtended)
/// below it and ends EndPositionShift above it.
/// </summary>
public class ProgressiveSearchSettings
{
    public double Step { get; init; }
    public double PositionShift { get; init; }
    public double PositionShiftExtended { get; init; }
    public double EndPositionShift { get; init; }
}
