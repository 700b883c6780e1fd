namespace Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;

public sealed class PlatePriorityChangedEventArgs : EventArgs
{
    public PlatePriorityChangedEventArgs(IEnumerable<PlatePriorityChangedArg> newPlatePriorities)
    {
        NewPlatePriorities = newPlatePriorities.ToList();
    }

    public IReadOnlyList<PlatePriorityChangedArg> NewPlatePriorities { get; }
}
