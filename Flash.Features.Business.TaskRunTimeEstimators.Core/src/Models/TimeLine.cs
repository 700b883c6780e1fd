/*
 * Keeps a list of operations in insertion order and answers scheduling questions about it: whether
 * a slot is free, whether a plate is busy, which operations have finished, and where a plate's
 * last operation ends. Probe slots are built as temporary Operations from whole-second arguments
 * and tested with Operation's half-open ranges. A probe with an empty barcode is checked against
 * all operations, while a barcode probe is checked only against that plate's operations.
 * GenerateTimeLineLog draws a one-line text chart for logs.
 */
namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Models;

public class TimeLine
{
    private readonly List<Operation> _timeLine = new();

    public bool IsAny => _timeLine.Any();

    public override string ToString()
    {
        return string.Join(' ', _timeLine.Select<Operation, string>(o => $"{o.Start}-{o.End}, "));
    }

    public void AddOperation(Operation operation)
    {
        _timeLine.Add(operation);
    }

    /// <summary>
    /// The empty barcode makes the overlap check cover every plate's operations.
    /// </summary>
    public bool IsFree(int from, int duration)
    {
        var operation = new Operation(string.Empty, 0, 0, TimeSpan.FromSeconds(from), TimeSpan.FromSeconds(duration));
        return !IsOverlapAnyOperation(operation);
    }

    public bool IsPlateInProgress(string barcode, int at, int duration)
    {
        var operation = new Operation(barcode, 0, 0, TimeSpan.FromSeconds(at), TimeSpan.FromSeconds(duration));
        return IsOverlapAnyOperation(operation);
    }

    /// <summary>
    /// With an index, only that step of the plate is removed; returns how many were removed.
    /// </summary>
    public int Remove(string barcode, int? index = null)
    {
        return index != null
            ? _timeLine.RemoveAll(p => p.Barcode == barcode && p.StepIndex == index)
            : _timeLine.RemoveAll(p => p.Barcode == barcode);
    }

    public void Clear()
    {
        _timeLine.Clear();
    }

    /// <summary>
    /// The last operation is the last one added for the barcode, not the one with the latest End;
    /// with none, the result is zero.
    /// </summary>
    public TimeSpan GetMaxTimeSpanForBarcode(string barcode)
    {
        var lastOperation = GetLastOperation(barcode);
        return lastOperation?.End ?? TimeSpan.Zero;
    }

    /// <summary>
    /// Each character stands for resolution minutes; gaps are floored and operations rounded up,
    /// drawn with the first character of the priority. With resolution 5, a 12-minute gap gives 2
    /// spaces and an 11-minute operation gives 3 characters. Any exception comes back as the
    /// returned text rather than being thrown.
    /// </summary>
    public string GenerateTimeLineLog(int resolution)
    {
        if (!IsAny) return string.Empty;

        var sorted = _timeLine.OrderBy(t => t.Start);

        var previousOpsEnd = TimeSpan.Zero;
        var stringBuilder = new System.Text.StringBuilder();

        try
        {
            foreach (var operation in sorted)
            {
                var emptySections = (operation.Start - previousOpsEnd).TotalMinutes;
                var emptyWidth    = (int)Math.Floor(emptySections / resolution);
                // Overlapping operations give a negative gap, which is clamped to no spaces.
                stringBuilder.Append(new string(' ', emptyWidth < 0 ? 0 : emptyWidth));

                var chartSections = operation.Duration.TotalMinutes;
                var chartWidth    = (int)Math.Ceiling(chartSections / resolution);
                stringBuilder.Append(new string(operation.Priority.ToString()[0], chartWidth < 0 ? 0 : chartWidth));

                // The gap before the next operation is measured from this End, even if an earlier
                // operation ended later.
                previousOpsEnd = operation.End;
            }
        }
        catch (Exception ex)
        {
            return "Something went wrong with generating TimeLine log. " + ex.Message;
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Only operations ending strictly before the time in seconds count; the LINQ query is
    /// deferred, so it reads the list when enumerated.
    /// </summary>
    public IEnumerable<Tuple<string, int>> GetFinishedOperationTillNow(int time)
    {
        return _timeLine
            .Where(o => o.End < TimeSpan.FromSeconds(time))
            .Select(o => new Tuple<string, int>(o.Barcode, o.StepIndex));
    }

    public Operation? GetOperation(string barcode, int stepIndex)
    {
        return _timeLine.FirstOrDefault(t => t.Barcode == barcode && t.StepIndex == stepIndex);
    }

    /// <summary>
    /// Two spans overlap when either one's start lies in the other's range. Existing 10 to 20 with
    /// probe 20 to 25 gives no overlap. A probe from 5 to 12 overlaps because 10 falls inside it,
    /// and a zero-length probe at 15 overlaps too.
    /// </summary>
    private bool IsOverlapAnyOperation(Operation operation)
    {    
        var overlappingOperations = string.IsNullOrEmpty(operation.Barcode)
            ? _timeLine.OrderBy(t => t.Start)
            : _timeLine.Where(o => o.Barcode == operation.Barcode).OrderBy(t => t.Start);

        foreach (var timeLineOperation in overlappingOperations)
        {
            if (timeLineOperation.IsValueInRange(operation.Start) // is overlap at start of operation
                || operation.IsValueInRange(timeLineOperation.Start)) // is operation inside of operation
            {
                return true;
            }
        }

        return false;
    }

    private Operation? GetLastOperation(string barcode)
    {
        var hasOperation = _timeLine.Any(t => t.Barcode == barcode);

        if (hasOperation)
        {
            return _timeLine.Last(t => t.Barcode == barcode);
        }

        return null;
    }
}
