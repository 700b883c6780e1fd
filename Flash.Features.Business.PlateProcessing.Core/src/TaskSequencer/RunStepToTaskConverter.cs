/*
 * Builds the task that matches a run step's concrete type for one plate and returns it. Each task
 * gets its own progress info from the step, and the estimator's run time for that task is then
 * stored on it. Only prime-and-roll, thermocycle and imaging steps are supported.
 */
using System;
using System.Linq;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Core.TaskSequencer;

public sealed class RunStepToTaskConverter : IRunStepToTaskConverter
{
    private readonly ITaskRunTimeEstimator _taskRunTimeEstimator;

    public RunStepToTaskConverter(ITaskRunTimeEstimator taskRunTimeEstimator)
    {
        _taskRunTimeEstimator = taskRunTimeEstimator;
    }

    public ProgressiveTaskBase Convert(RunStepBase runStep, IPlateInfo plateInfo)
    {
        // Made before the switch so each task is built with this object, which is then given the
        // time estimate.
        var stepProgressInfo = runStep.GetTaskProgressInfoInstance();

        switch (runStep)
        {
            case PrimeAndRollRunStep primeAndRollRunStep:
                // The profile is matched by UUID with case ignored, so an id like "ABC" matches
                // "abc"; if no profile matches, the waypoints passed on are null.
                var velocityProfileItems =
                    plateInfo.MicroplateReference.VelocityProfiles.Find(x => x.Uuid.Equals(primeAndRollRunStep.VelocityProfile, StringComparison.OrdinalIgnoreCase))
                        ?.Waypoints;

                var primeAndRollTask =
                    new PrimeAndRollTask(primeAndRollRunStep.Index, primeAndRollRunStep.IsCompleted, velocityProfileItems, stepProgressInfo, plateInfo);
                // The estimate can only be made once the task exists, since the estimator takes
                // the task; the int cast drops any fraction, so 1500.7 ms becomes 1500.
                stepProgressInfo.EstimatedTotalStepTime =
                    (int)_taskRunTimeEstimator.EstimateExecutionTime(primeAndRollTask).TotalMilliseconds;
                return primeAndRollTask;

            case ThermocycleRunStep thermocycleRunStep:
                // Unlike prime-and-roll, this task takes the whole step instead of separate
                // fields.
                var thermocycleTask = new ThermocycleTask(thermocycleRunStep, stepProgressInfo, plateInfo);
                stepProgressInfo.EstimatedTotalStepTime =
                    (int)_taskRunTimeEstimator.EstimateExecutionTime(thermocycleTask).TotalMilliseconds;
                return thermocycleTask;

            case ImagingRunStep imagingRunStep:
                var imagingTask = new ImagingTask(imagingRunStep, stepProgressInfo, plateInfo);
                stepProgressInfo.EstimatedTotalStepTime =
                    (int)_taskRunTimeEstimator.EstimateExecutionTime(imagingTask).TotalMilliseconds;
                return imagingTask;

            default:
                // Any step type not handled above is rejected here.
                throw new NotSupportedException();
        }
    }
}
