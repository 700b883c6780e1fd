using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Abstractions.RunStepToTaskConverter.RunSteps;

/// <summary>
/// A plate's run step and the task made from it; both share one progress record.
/// </summary>
public sealed class RunStepTaskPair
{
    public RunStepTaskPair(RunStepBase runStep, ProgressiveTaskBase task)
    {
        RunStep = runStep;
        Task = task;
    }

    public RunStepBase RunStep { get; }

    public ProgressiveTaskBase Task { get; }
}
