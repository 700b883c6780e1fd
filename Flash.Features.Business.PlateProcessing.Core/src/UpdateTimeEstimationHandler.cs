/*
 * Responds to progress-change messages by recomputing each pending plate's progress percentage and
 * remaining time and publishing them through the update notifier. It publishes nothing while any
 * drawer module is open or while any step of a considered plate is running. Plates are taken from
 * the task sequencer, filtered to those whose execution state allows abort, and ordered by
 * priority. Each plate's stored info is then fetched by barcode from the repository and updated
 * before it is handed on.
 */
using System.Linq;
using System.Threading;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Suite;
using Flash.DataModel.Tasks;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;

namespace Flash.Features.Business.PlateProcessing.Core;

public class UpdateTimeEstimationHandler : IMessageHandler<ProgressChangedMessage>
{
    private readonly ITaskSequencer _taskSequencer;
    private readonly IModulesAccessor _modulesAccessor;
    private readonly IFlashPlateUpdateNotifier _flashPlateUpdateNotifier;
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;

    public UpdateTimeEstimationHandler(
        ITaskSequencer taskSequencer,
        IHardwareInfo hardwareInfo,
        IFlashPlateUpdateNotifier flashPlateUpdateNotifier,
        IFlashPlateInfoRepository flashPlateInfoRepository)
    {
        _taskSequencer = taskSequencer;
        // The hardware info service is kept only for its drawer module list.
        _modulesAccessor = hardwareInfo;
        _flashPlateUpdateNotifier = flashPlateUpdateNotifier;
        _flashPlateInfoRepository = flashPlateInfoRepository;
    }

    public Task Handle(ProgressChangedMessage notification, CancellationToken cancellationToken)
    {
        var anyDrawerModuleOpen = _modulesAccessor.DrawerModules.Any(m => m.CurrentState == DrawerModuleState.Open);
        if (!anyDrawerModuleOpen)
        {
            List<IPlate> plates = _taskSequencer.GetAllPlates().ToList();

            // Null entries are dropped before the priority sort reads PlateInfo. The ascending
            // OrderBy puts lower Priority values first.
            var orderedPlateList = plates.Where(p => p is not null && p.ExecutionState.CanAbort())
                .OrderBy(p => p.PlateInfo.Priority).ToList();
            
            var existsARunningPlate = orderedPlateList.SelectMany(p => p.RunSteps).Any(s => s.Status == TaskState.Running);
            if (!existsARunningPlate)
            {
                // Select is lazy, so the repository lookups and progress updates happen only as
                // the notifier enumerates the sequence.
                _flashPlateUpdateNotifier.NotifyUpdatePlatesTimeEstimations(orderedPlateList.Select(UpdatePlateProgressInfoData));
            }
        }

        return Task.CompletedTask;
    }

    private FlashPlateInfo UpdatePlateProgressInfoData(IPlate plate)
    {
        // The stored info object is modified in place, then returned.
        var flashPlateInfo = _flashPlateInfoRepository.GetPlateInfoByBarcode(plate.PlateInfo.Barcode);
        flashPlateInfo.Progress = CalculatePlateProgress(plate);
        flashPlateInfo.RemainingTime = plate.PlateRemainTime;

        return flashPlateInfo;
    }

    private static float CalculatePlateProgress(IPlate plate)
    {
        // A plate with no steps or all-zero step totals returns 0, which also avoids dividing by
        // zero.
        var plateTotalTime = plate.RunSteps.Sum(s => s.TotalTimeMillis);
        if (plateTotalTime == 0)
        {
            return 0f;
        }
        var plateEstimatedTimeElapsed = plate.RunSteps.Sum(s => s.EstimatedStepDuration);
        // The cast makes the division fractional. For example, a total of 1000 and an estimated
        // sum of 250 give 750 / 1000 = 0.75, returned as 75.
        float progress = (float)(plateTotalTime - plateEstimatedTimeElapsed) / plateTotalTime;

        return progress * 100f;
    }
}
