using Flash.DataModel.Tasks;

namespace Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

public interface IImagingTimeEstimator
{
    TimeSpan EstimateExecutionTime(ImagingTask task);
}
