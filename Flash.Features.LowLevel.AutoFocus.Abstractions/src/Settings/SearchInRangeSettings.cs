namespace Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;

/// <summary>
/// Search over a whole range around a position, coarse (Range, Step) or detailed (RangeExtended, DetailedStep).
/// </summary>
public class SearchInRangeSettings
{
    public double Range { get; init; }
    public double Step { get; init; }
    public double RangeExtended { get; init; }
    public double DetailedStep { get; init; }
}
