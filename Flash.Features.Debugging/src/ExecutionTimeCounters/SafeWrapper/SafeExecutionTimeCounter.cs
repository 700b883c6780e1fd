using Flash.Helpers.Debugging.ExecutionTimeCounters;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Debugging.ExecutionTimeCounters.SafeWrapper;

/// <summary>
/// Wraps an <see cref="ExecutionTimeCounter"/> so that measuring never breaks the measured command:
/// a failing report is logged as a warning and swallowed.
/// </summary>
public sealed class SafeExecutionTimeCounter
{
    private readonly ExecutionTimeCounter _counter;

    public SafeExecutionTimeCounter(ExecutionTimeCounter counter)
    {
        _counter = counter;
    }

    public DisposableTimeCounter StartRootCounter(string name, string group = null)
    {
        return _counter.StartRootCounter(name, group);
    }

    public void FinishAndGenerateReport(ICSWLogger logger)
    {
        try
        {
            logger.LogInfo("Execution times:" + Environment.NewLine + _counter.GenerateReport());
        }
        catch (Exception e)
        {
            logger.LogWarn($"Unable to generate execution time report: {e.Message}");
        }
    }
}
