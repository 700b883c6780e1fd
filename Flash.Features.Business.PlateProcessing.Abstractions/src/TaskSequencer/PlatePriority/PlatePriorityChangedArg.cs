namespace Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;

public sealed class PlatePriorityChangedArg
{
    public int DrawerId { get; init; }
    public int SlotId { get; init; }
    public int NewPriority { get; init; }
}
