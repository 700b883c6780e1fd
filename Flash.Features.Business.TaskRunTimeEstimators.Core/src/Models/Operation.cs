/*
 * Represents one scheduled step of a plate, identified by barcode and step index, as a half-open
 * span from Start to End measured as an offset from now. Duration is fixed at construction, while
 * Start can be moved later. AbsoluteDuration starts equal to Duration and can then be changed
 * separately.
 */
using Flash.Utils.Time;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Models;

public class Operation
{
    public Operation(string barcode, int priority, int stepIndex, TimeSpan start, TimeSpan duration, bool inProgress = false)
    {
        Barcode = barcode;
        Priority = priority;
        StepIndex = stepIndex;
        Start = start;
        Duration = duration;
        AbsoluteDuration = duration;
        InProgress = inProgress;
    }

    /// <summary>
    /// Start defaults to zero, meaning the operation begins now.
    /// </summary>
    public Operation(string barcode, int priority, int stepIndex, TimeSpan duration, bool inProgress = false)
        : this(barcode, priority, stepIndex, default, duration, inProgress) { }

    public TimeSpan Start { get; set; }
    public TimeSpan Duration { get; }
    public TimeSpan AbsoluteDuration { get; set; }
    public string Barcode { get; }
    public int Priority { get; }
    public int StepIndex { get; }
    public bool InProgress { get; }
    public TimeSpan End => Start + Duration;

    public override string ToString()
    {
        var nowAsTimeSpan = DateTime.UtcNow.TimeOfDay;
        // For display only, both ends are shown as clock times by adding them to the current UTC
        // time of day.
        return $"{(nowAsTimeSpan + Start).ToHhMmSs()}..{(nowAsTimeSpan + End).ToHhMmSs()}({Duration.TotalMinutes:F1}min)";
    }

    /// <summary>
    /// Start is inclusive and End exclusive, so a span ending at 10 does not contain 10, and a
    /// zero-length span contains nothing.
    /// </summary>
    public bool IsValueInRange(TimeSpan value)
    {
        return value < End && value >= Start;
    }
}
