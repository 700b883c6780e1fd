using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Imaging;

public sealed class ImagingTimeEstimator : IImagingTimeEstimator
{
    private readonly ImagingEstimationParameters _estimationParameters;

    public ImagingTimeEstimator(ImagingEstimationParameters estimationParameters)
    {
        _estimationParameters = estimationParameters;
    }

    public TimeSpan EstimateExecutionTime(ImagingTask task)
    {
        var p = _estimationParameters;
        var targets = task.ImagingTargetsCount;

        var result = p.RetrieveFromDrawer
                     + p.CloseTcToAvoidPlateCollision
                     + p.StoreToImager
                     + p.ImagingInit
                     + p.StoreToDrawer;

        if (targets > 0)
        {
            result += p.FirstWellAutoFocusTime + (targets - 1) * p.AutoFocusTime;
        }

        result += targets * p.WellImagesSaveTime;
        result += task.ImagesToCaptureCount * (p.PreCaptureSetup + p.CaptureSingleImageWithMetadata);

        return TimeSpan.FromMilliseconds(result);
    }
}
