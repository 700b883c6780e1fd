using Flash.DataModel.Plates;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateSchedule;

/// <summary>
/// Rebuilds the schedule of the running plates on request and sends each one's estimated remaining time
/// (milliseconds until it finishes) to the UI.
/// </summary>
public sealed class PlateProgressService : IPlateProgressService
{
    private readonly ICSWLogger _logger;
    private readonly IPlatesScheduleEstimatorService _scheduleEstimator;
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
    private readonly IFlashPlateUpdateNotifier _flashPlateUpdateNotifier;
    private readonly object _sync = new();
    private List<IPlate> _plates = new();

    public PlateProgressService(ICSWLogger logger, IPlatesScheduleEstimatorService scheduleEstimator,
        IFlashPlateInfoRepository flashPlateInfoRepository, IFlashPlateUpdateNotifier flashPlateUpdateNotifier)
    {
        _logger = logger;
        _scheduleEstimator = scheduleEstimator;
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _flashPlateUpdateNotifier = flashPlateUpdateNotifier;
    }

    public Task UpdatePlatesInInstrument(List<IPlate> plates)
    {
        lock (_sync)
        {
            _plates = plates.Where(p => p != null).ToList();
        }

        return Task.CompletedTask;
    }

    public Task RecalculateEstimations(string reason)
    {
        List<FlashPlateInfoEstimate> estimates;
        lock (_sync)
        {
            var running = _plates.Where(p => p.ExecutionState.IsRunning()).ToList();
            _scheduleEstimator.BuildSchedule(running);
            _logger.LogInfo(_scheduleEstimator.CreateScheduleLog(reason));
            estimates = running
                .Select(p => new FlashPlateInfoEstimate(p.PlateInfo.Barcode, _scheduleEstimator.GetEstimatedPlateFinishTime(p.PlateInfo.Barcode)))
                .ToList();
        }

        var plateInfos = estimates
            .Select(e =>
            {
                var info = _flashPlateInfoRepository.GetPlateInfoByBarcode(e.Barcode);
                if (info != null)
                {
                    info.RemainingTime = e.RemainingMilliseconds;
                }

                return info;
            })
            .Where(info => info != null)
            .ToList();

        if (plateInfos.Count > 0)
        {
            _flashPlateUpdateNotifier.NotifyUpdatePlatesTimeEstimations(plateInfos);
        }

        return Task.CompletedTask;
    }

    private sealed record FlashPlateInfoEstimate(string Barcode, int RemainingMilliseconds);
}
