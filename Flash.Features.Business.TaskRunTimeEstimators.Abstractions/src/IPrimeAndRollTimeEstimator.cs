using Flash.DataModel.Tasks;

namespace Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

public interface IPrimeAndRollTimeEstimator
{
    TimeSpan EstimateExecutionTime(PrimeAndRollTask task);
}
