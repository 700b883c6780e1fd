using Flash.Features.Debugging.ExecutionTimeCounters.Extensions;
using Flash.Helpers.Debugging.ExecutionTimeCounters;

namespace Flash.Features.Debugging.ExecutionTimeCounters;

/// <summary>
/// Measures how long the parts of one command take: root scopes with nested sub-scopes,
/// reported as an indented list of durations.
/// </summary>
public sealed class ExecutionTimeCounter
{
    private readonly List<DisposableTimeCounter> _roots = new();

    public DisposableTimeCounter StartRootCounter(string name, string group = null)
    {
        var root = new DisposableTimeCounter(name, group);
        lock (_roots)
        {
            _roots.Add(root);
        }

        return root;
    }

    public string GenerateReport()
    {
        lock (_roots)
        {
            foreach (var root in _roots)
            {
                root.FinishCounting();
            }

            return string.Join(Environment.NewLine, _roots.SelectMany(r => r.ToReportLines()));
        }
    }
}
