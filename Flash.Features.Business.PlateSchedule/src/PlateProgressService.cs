using Flash.DataModel.Plates;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateSchedule;

/// <summary>
/// Rebuilds (and logs) the schedule of the running plates on request, then announces that their progress changed,
/// so the plates' progress and remaining time are sent to the UI.
/// </summary>
public sealed class PlateProgressService : IPlateProgressService
{
    private readonly ICSWLogger _logger;
    private readonly IMessageBus _messageBus;
    private readonly IPlatesScheduleEstimatorService _scheduleEstimator;
    private readonly object _sync = new();
    private List<IPlate> _plates = new();

    public PlateProgressService(ICSWLogger logger, IPlatesScheduleEstimatorService scheduleEstimator, IMessageBus messageBus)
    {
        _logger = logger;
        _messageBus = messageBus;
        _scheduleEstimator = scheduleEstimator;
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
        lock (_sync)
        {
            _scheduleEstimator.BuildSchedule(_plates.Where(p => p.ExecutionState.IsRunning()).ToList());
            _logger.LogInfo(_scheduleEstimator.CreateScheduleLog(reason));
        }

        return _messageBus.PublishAsync(new ProgressChangedMessage());
    }
}
