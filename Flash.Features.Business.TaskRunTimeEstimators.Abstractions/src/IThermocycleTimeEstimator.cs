using Flash.DataModel.Tasks;

namespace Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

public interface IThermocycleTimeEstimator
{
    TimeSpan EstimateExecutionTime(ThermocycleTask task);
}
