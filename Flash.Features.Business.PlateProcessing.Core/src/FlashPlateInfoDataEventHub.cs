/*
 * Keeps the stored per-slot FlashPlateInfo records in step with the live plates tracked by the
 * task sequencer, and passes each change on to the plate update notifier, the repository bridge,
 * LED and audio requests, and progress estimation. The constructor subscribes to six sequencer
 * events, and the Handle method receives run-step state changes from the message bus. Stored
 * records are found by the module ID and drawer slot of the plate's initial position, so that
 * position is the key shared by every path. UpdatePlateInfoData copies live status onto the stored
 * record in place, and callers then send that record out. Scoped services are resolved from a new
 * scope for each event, and the scope is disposed once the call finishes.
 */
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.Audio.Bus;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.LED.Bus;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.PlateCreating.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;
using Flash.Common.ServiceResponse;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.DataModel.Tasks;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Talbetra.Flash.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.PlateProcessing.Core;

public sealed class FlashPlateInfoDataEventHub : IFlashPlateInfoDataEventHub, IMessageHandler<RunStepStateChangedMessage<RunStepStateChangedData>>
{
    private readonly ICSWLogger _logger;
    private readonly IMessageBus _messageBus;
    private readonly ITaskSequencer _taskSequencer;
    private readonly IRepositoryBridge _repositoryBridge;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IPlateProgressService _plateProgressService;
    private readonly IFlashPlateUpdateNotifier _flashPlateUpdateNotifier;
    /// <summary>
    /// Stored records looked up by module ID and slot; the handlers set properties on the returned
    /// records and never write them back through this repository.
    /// </summary>
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;

    public FlashPlateInfoDataEventHub(
        IRepositoryBridge repositoryBridge,
        ITaskSequencer taskSequencer,
        ICSWLogger logger,
        IFlashPlateInfoRepository flashPlateInfoRepository,
        IServiceScopeFactory serviceScopeFactory,
        IPlateProgressService plateProgressService,
        IFlashPlateUpdateNotifier flashPlateUpdateNotifier,
        IMessageBus messageBus)
    {
        logger.LogInfo("Creating new instance of FlashPlateInfoDataEventHub.");
        _logger = logger;
        _messageBus = messageBus;
        _taskSequencer = taskSequencer;
        _repositoryBridge = repositoryBridge;
        _serviceScopeFactory = serviceScopeFactory;
        _plateProgressService = plateProgressService;
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _flashPlateUpdateNotifier = flashPlateUpdateNotifier;
        // Every handler is async void, so raising the event returns to the sequencer at the
        // handler's first await and does not wait for the rest of its work.
        taskSequencer.PlateAdded += TaskSequencer_OnPlateAdded;
        taskSequencer.ReloadPlateInfo += TaskSequencer_OnReloadPlateInfo;
        taskSequencer.PlateRemoved += TaskSequencer_PlateRemoved;
        taskSequencer.PlateStateChanged += TaskSequencer_PlateStateChanged;
        taskSequencer.PlatePriorityChanged += TaskSequencer_PlatePriorityChanged;
        taskSequencer.CalibrationPlateAdded += TaskSequencer_OnCalibrationPlateAdded;
    }

    /// <summary>
    /// Progress estimates are recalculated first, when the step has completed, and only then is the
    /// stored record refreshed and sent to the notifier and the bridge.
    /// </summary>
    public async Task Handle(RunStepStateChangedMessage<RunStepStateChangedData> notification,
        CancellationToken cancellationToken)
    {
        IPlate plate = notification.Data.Plate;
        string barcode = plate.PlateInfo.Barcode;
        RunStepBase runStep = notification.Data.RunStep;

        if (runStep.Status == TaskState.Completed)
        {
            int index = runStep.Index;
            // First throws InvalidOperationException if the plate has no run step with this Index;
            // the null-forgiving operator changes nothing at run time.
            var taskProgressInfo = plate.RunSteps.First(p => p.Index == index)!.GetTaskProgressInfoInstance();
            // Elapsed time is forced to equal the estimate, so a step estimated at 90 s that
            // finished after 80 s is recorded as 90 of 90 s before recalculation.
            taskProgressInfo.ElapsedStepTime = taskProgressInfo.EstimatedTotalStepTime;
            await _plateProgressService.RecalculateEstimations(
                $"Run step finished: {barcode}_{index}({runStep.TaskName})");
        }

        var flashPlateInfo = UpdatePlateInfoData(plate);
        await _flashPlateUpdateNotifier.NotifyUpdatePlateByBarcode(barcode, flashPlateInfo);

        _repositoryBridge.NotifyRunStepStateChanged(flashPlateInfo, runStep);
    }

    /// <summary>
    /// Builds a new record instead of taking one from the repository, with an empty run-step list,
    /// then reports it at the plate's initial position and sets the LED from its state.
    /// </summary>
    private async void TaskSequencer_OnCalibrationPlateAdded(object sender, IPlate plate)
    {
        var calibrationPlate = new FlashPlateInfo
        {
            Barcode = plate.PlateInfo.Barcode,
            PlateType = plate.PlateInfo.MicroplateReference.PlateType,
            NumberOfColumns = (int)plate.PlateInfo.MicroplateReference.ColDefinition.Count,
            NumberOfRows = (int)plate.PlateInfo.MicroplateReference.RowDefinition.Count,
            ExpirationDate = plate.Metadata.ExpiryDate ?? DateTime.MinValue,
            ErrorStatus = plate.ErrorStatus,
            DpcrRunSteps = new List<RunStepBase>(),
            PlateStatus = plate.ExecutionState
        };

        await _flashPlateUpdateNotifier.NotifyUpdatePlateAt(plate.InitialPosition.Module.ID, plate.InitialPosition.DrawerSlot, calibrationPlate);
        await _messageBus.PublishRequest(new LedEventRequest(plate.InitialPosition, calibrationPlate.PlateStatus, calibrationPlate.ErrorStatus));
    }

    private async void TaskSequencer_OnPlateAdded(object? sender, IPlate plate)
    {
        // Passes the full list of plates in the instrument, not just the added one; ToList takes
        // that snapshot before the await.
        await _plateProgressService.UpdatePlatesInInstrument(_taskSequencer.GetAllPlates().ToList());
        using (IServiceScope scope = _serviceScopeFactory.CreateScope())
        {
            var plateSuiteService = scope.ServiceProvider.GetRequiredService<IPlateSuiteService>();
            await plateSuiteService.TryLinkPlateToSuite(plate);
        }
    }

    /// <summary>
    /// A reload only repeats suite linking and does not refresh the progress service's plate list
    /// as adding a plate does.
    /// </summary>
    private async void TaskSequencer_OnReloadPlateInfo(object? sender, IPlate plate)
    {
        using (IServiceScope scope = _serviceScopeFactory.CreateScope())
        {
            var plateSuiteService = scope.ServiceProvider.GetRequiredService<IPlateSuiteService>();
            await plateSuiteService.TryLinkPlateToSuite(plate);
        }
    }

    private async void TaskSequencer_PlatePriorityChanged(object? sender, PlatePriorityChangedEventArgs e)
    {
        // Entries whose drawer and slot have no stored record are skipped, and estimates are
        // recalculated once after the whole batch, not once per plate.
        foreach (PlatePriorityChangedArg arg in e.NewPlatePriorities)
        {
            var plate = _flashPlateInfoRepository.GetPlateInfoByLocalization(arg.DrawerId, arg.SlotId);
            if (plate != null)
            {
                plate.RunPriority = arg.NewPriority;
            }
        }

        await _plateProgressService.RecalculateEstimations("Plates priority changed");
    }

    private async void TaskSequencer_PlateRemoved(object? sender, PlateRemovedEventArgs plateRemovedEventArgs)
    {
        // The whole body is inside try/catch, so an error is logged here instead of escaping the
        // async void handler.
        try
        {
            _logger.LogInfo($"Start event handling, PlateRemovedEventArgs is not NULL: {plateRemovedEventArgs != null} and Plate is not NULL: {plateRemovedEventArgs?.Plate != null}");
            await _plateProgressService.UpdatePlatesInInstrument(_taskSequencer.GetAllPlates().ToList());
            var plate = plateRemovedEventArgs.Plate;
            // Sends a null plate state with a success code for the plate's initial position.
            await _messageBus.PublishRequest(new LedEventRequest(plate.InitialPosition!, null, ServiceResponseCode.Success));
            _logger.LogInfo($"InitialPosition.Module.ID: {plate?.InitialPosition?.Module.ID}, slot: {plate?.InitialPosition?.DrawerSlot}.");
            
            // The record is looked up before the slot is cleared in the notifier.
            FlashPlateInfo? plateInfo = _flashPlateInfoRepository.GetPlateInfoByLocalization(plate.InitialPosition.Module.ID, plate.InitialPosition.DrawerSlot);
            _logger.LogInfo("Internal plate infos list: plateInfo is null ? " + (plateInfo == null ? "plateInfo is null" : "plateInfo uuid: "+plateInfo.Uuid));

            // The slot is cleared even when no record was found at that position.
            await _flashPlateUpdateNotifier.NotifyClearPlateAt(plate.InitialPosition.Module.ID, plate.InitialPosition.DrawerSlot);
            // The bridge notification and the unlock both need a record with a non-empty Uuid.
            if(plateInfo != null && !string.IsNullOrEmpty(plateInfo.Uuid))
            {
                _repositoryBridge.NotifyPlateRemoved(plateInfo);
                // When the plate only changed position, no unlock task is queued, so the plate is
                // only reported as removed from this slot.
                if (!plateRemovedEventArgs.PlatePositionChangedOnly)
                {
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var service = scope.ServiceProvider.GetRequiredService<IPlateService>();
                        await service.QueueUnlockPlateTask(plateInfo.Uuid);
                    }
                }
            }
        }
        catch(Exception e)
        {
            _logger.LogError("An error occurred while handling plate removed event", e);
        }
    }

    private async void TaskSequencer_PlateStateChanged(object sender, PlateStateChangedEventArgs e)
    {
        FlashPlateInfo flashPlateInfo = UpdatePlateInfoData(e.Plate);
        string barcode = flashPlateInfo.Barcode;
        // Takes the error status of the last run step, or Success when the plate has no run steps.
        ServiceResponseCode lastTaskStatus = flashPlateInfo.DpcrRunSteps.LastOrDefault()?.ErrorStatus ?? ServiceResponseCode.Success;
        await _messageBus.PublishRequest(new LedEventRequest(e.Plate.InitialPosition, flashPlateInfo.PlateStatus, flashPlateInfo.ErrorStatus, lastTaskStatus));
        
        // The LED request above is sent for every state; this switch adds the work for specific
        // states only.
        switch (flashPlateInfo.PlateStatus)
        {
            case PlateState.RunRequested:
                await _plateProgressService.RecalculateEstimations("Run requested for: " + barcode);
                break;
            case PlateState.Idle:
                // Only the Idle state saves the record through the bridge.
                await _repositoryBridge.SavePlateAsync(flashPlateInfo);
                break;
            case PlateState.Completed:
                await _messageBus.PublishRequest(new AudioEventRequest(AudioEvent.Success));
                await _plateProgressService.RecalculateEstimations("Run finished for: " + barcode);
                break;
            case PlateState.ReadyToAbort:
                break;
            case PlateState.TipsRemoved:
                break;
            case PlateState.Error:
            case PlateState.Aborting:
            case PlateState.Aborted:
            case PlateState.Canceled:
                // All four states share one recalculation message, and the error status is added
                // to it only when it is not Success, for example "Run canceled for: X.
                // PlateStatus: Error, ErrorStatus: …".
                await _plateProgressService.RecalculateEstimations(
                    $"Run canceled for: {flashPlateInfo.Barcode}. PlateStatus: {flashPlateInfo.PlateStatus}" + (flashPlateInfo.ErrorStatus != ServiceResponseCode.Success ? $", ErrorStatus: {flashPlateInfo.ErrorStatus}" : ""));
                break;
            default:
                break;
        }

        // When WithNotification is false, the LED request and recalculations still happen, but the
        // notifier and the bridge are not told.
        if (e.WithNotification)
        {
            await _flashPlateUpdateNotifier.NotifyUpdatePlateByBarcode(barcode, flashPlateInfo);
            _repositoryBridge.NotifyPlateStateChanged(flashPlateInfo);
        }
    }

    /// <summary>
    /// Returns the same repository object after updating it, so the changes are visible to every
    /// holder of that record; if no record exists at the position, the first assignment throws
    /// NullReferenceException.
    /// </summary>
    private FlashPlateInfo UpdatePlateInfoData(IPlate plate)
    {
        var plateInfo = _flashPlateInfoRepository.GetPlateInfoByLocalization(plate.InitialPosition.Module.ID, plate.InitialPosition.DrawerSlot)!;
        plateInfo.ErrorStatus = plate.ErrorStatus;
        plateInfo.PlateStatus = plate.ExecutionState;
        plateInfo.RunPriority = plate.PlateInfo.Priority;
        plateInfo.RemainingTime = plate.PlateRemainTime;
        plateInfo.RunBy = plate.RunBy;

        return plateInfo;
    }
}
