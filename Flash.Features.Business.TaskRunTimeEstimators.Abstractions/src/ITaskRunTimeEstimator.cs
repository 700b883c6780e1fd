using Flash.DataModel.Tasks;

namespace Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

public interface ITaskRunTimeEstimator
{
    TimeSpan EstimateExecutionTime<T>(T task) where T : ProgressiveTaskBase;
}
