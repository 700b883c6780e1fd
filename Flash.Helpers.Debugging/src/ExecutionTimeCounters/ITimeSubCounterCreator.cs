namespace Flash.Helpers.Debugging.ExecutionTimeCounters;

/// <summary>
/// Something that can open a nested, timed scope (disposing the scope stops its clock).
/// </summary>
public interface ITimeSubCounterCreator
{
    DisposableTimeCounter StartSubCounterScope(string name, string group = null);
}
