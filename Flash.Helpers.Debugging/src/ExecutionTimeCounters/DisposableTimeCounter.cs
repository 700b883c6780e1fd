using System.Diagnostics;

namespace Flash.Helpers.Debugging.ExecutionTimeCounters;

/// <summary>
/// One timed scope: runs from its creation until it is disposed (or FinishCounting is called);
/// holds the scopes opened inside it.
/// </summary>
public sealed class DisposableTimeCounter : ITimeSubCounterCreator, IDisposable
{
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    private readonly List<DisposableTimeCounter> _children = new();

    public DisposableTimeCounter(string name, string group = null)
    {
        Name = name;
        Group = group;
    }

    public string Name { get; }
    public string Group { get; }
    public TimeSpan Elapsed => _stopwatch.Elapsed;
    public bool IsRunning => _stopwatch.IsRunning;

    public IReadOnlyList<DisposableTimeCounter> Children
    {
        get
        {
            lock (_children)
            {
                return _children.ToList();
            }
        }
    }

    public DisposableTimeCounter StartSubCounterScope(string name, string group = null)
    {
        var child = new DisposableTimeCounter(name, group);
        lock (_children)
        {
            _children.Add(child);
        }

        return child;
    }

    public void FinishCounting()
    {
        _stopwatch.Stop();
    }

    public void Dispose()
    {
        FinishCounting();
    }
}
