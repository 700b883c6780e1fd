/*
 * Passes a task to the imaging, prime-and-roll or thermocycle estimator according to its runtime
 * type. Matching uses the runtime type, so a task passed as ProgressiveTaskBase still reaches the
 * right estimator. Any other type throws NotSupportedException, and the message names the type
 * argument T rather than the runtime type.
 */
using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core;

public sealed class TaskRunTimeEstimator : ITaskRunTimeEstimator
{
    private readonly IImagingTimeEstimator _imagingEstimator;
    private readonly IPrimeAndRollTimeEstimator _primeAndRollEstimator;
    private readonly IThermocycleTimeEstimator _thermocycleEstimator;

    public TaskRunTimeEstimator(IImagingTimeEstimator imagingEstimator, IPrimeAndRollTimeEstimator primeAndRollEstimator, IThermocycleTimeEstimator thermocycleEstimator)
    {
        _imagingEstimator = imagingEstimator;
        _primeAndRollEstimator = primeAndRollEstimator;
        _thermocycleEstimator = thermocycleEstimator;
    }

    public TimeSpan EstimateExecutionTime<T>(T task)
        where T : ProgressiveTaskBase =>
        task switch
        {
            // A null task matches no type pattern and reaches the throwing default case.
            ImagingTask imaging                       => _imagingEstimator.EstimateExecutionTime(imaging),
            PrimeAndRollTask primeAndRoll             => _primeAndRollEstimator.EstimateExecutionTime(primeAndRoll),
            ThermocycleTask thermocycle               => _thermocycleEstimator.EstimateExecutionTime(thermocycle),
            _                                         => throw new NotSupportedException($"Unable to find estimator for: {typeof(T)}")
        };
}
