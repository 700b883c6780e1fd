using Flash.Helpers.Debugging.ExecutionTimeCounters;

namespace Flash.Features.Debugging.ExecutionTimeCounters.Extensions;

public static class DisposableTimeCounterExtensions
{
    /// <summary>
    /// One line per scope, children indented under their parent: "name [group]: 00:00:01.234".
    /// </summary>
    public static IEnumerable<string> ToReportLines(this DisposableTimeCounter counter, int depth = 0)
    {
        var group = string.IsNullOrEmpty(counter.Group) ? string.Empty : $" [{counter.Group}]";
        yield return $"{new string(' ', depth * 2)}{counter.Name}{group}: {counter.Elapsed:hh\\:mm\\:ss\\.fff}";
        foreach (var line in counter.Children.SelectMany(c => c.ToReportLines(depth + 1)))
        {
            yield return line;
        }
    }
}
