using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Core.Enums;

namespace Flash.Features.LowLevel.AutoFocus.Core.Models;

/// <summary>
/// The focus samples of one search, in the order taken (Z growing), and where their peak is.
/// </summary>
public sealed class FocusPointCollection
{
    private const int MIN_SAMPLES = 3;

    private readonly List<FocusPoint> _focusPoints = new();

    public IReadOnlyList<FocusPoint> FocusPoints => _focusPoints;

    public void Add(FocusPoint focusPoint)
    {
        _focusPoints.Add(focusPoint);
    }

    /// <summary>
    /// The sample with the highest score, and what the samples say about it: no samples yet
    /// (FailNotInitialized), fewer than three (NotEnoughSamples), every score the same, as a
    /// simulated camera gives (SimulationDetected, the middle sample is returned), the best is
    /// the last one taken (IncreasingSlope: the peak lies further on), the first one
    /// (DecreasingSlope: the search started past the peak) or one in between (PeakDetected).
    /// </summary>
    public FocusPoint GetBestFocusPoint(out BestFocusResult result)
    {
        if (_focusPoints.Count == 0)
        {
            result = BestFocusResult.FailNotInitialized;
            return new FocusPoint(0, 0);
        }

        var bestIndex = 0;
        for (var i = 1; i < _focusPoints.Count; i++)
        {
            if (_focusPoints[i].Focus > _focusPoints[bestIndex].Focus)
            {
                bestIndex = i;
            }
        }

        if (_focusPoints.Count < MIN_SAMPLES)
        {
            result = BestFocusResult.NotEnoughSamples;
            return _focusPoints[bestIndex];
        }

        if (_focusPoints.All(p => p.Focus.Equals(_focusPoints[0].Focus)))
        {
            result = BestFocusResult.SimulationDetected;
            return _focusPoints[_focusPoints.Count / 2];
        }

        result = bestIndex == _focusPoints.Count - 1 ? BestFocusResult.IncreasingSlope
            : bestIndex == 0 ? BestFocusResult.DecreasingSlope
            : BestFocusResult.PeakDetected;
        return _focusPoints[bestIndex];
    }
}
