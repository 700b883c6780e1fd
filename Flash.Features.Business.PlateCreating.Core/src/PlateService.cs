/*
 * Creates, edits and resolves plate definitions by coordinating the suite service, local
 * repositories, the task sequencer and the drawer hardware. Create and edit both go through
 * GeneratePlate. It validates the input and copies identity fields from any old data, then posts
 * to the suite. When a plate with the same barcode is already loaded locally, it also links and
 * locks that plate, queues a lock synchronization task, refreshes the sequencer's run steps,
 * checks the top seal, drives the LEDs and notifies listeners. GetPlateInfo resolves a plate in
 * the instrument by barcode and locks it in the suite. On failure it falls back to a placeholder
 * info without a uuid. Error codes are passed between IPlate and FlashPlateInfo, and the order of
 * these assignments decides which code wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.DataModel.Tasks;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.LED.Bus;
using Flash.Features.Business.PlateCreating.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateCreating.Core;

public class PlateService : IPlateService
{
    private readonly IMessageBus _messageBus;
    private readonly ISynchronizationTaskRepository _synchronizationTaskRepository;
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
    private readonly IFlashPlateRepository _flashPlateRepository;
    private readonly IFlashTaskRepository _flashTaskRepository;
    private readonly IPlateSuiteService _plateSuiteService;
    private readonly ILoggedUserService _loggedUserService;
    private readonly IRepositoryBridge _repositoryBridge;
    private readonly ITaskSequencer _taskSequencer;
    private readonly IFlashPlateUpdateNotifier _flashPlateUpdateNotifier;
    private readonly IHardwareInfo _hardwareInfo;
    private readonly ICSWLogger _logger;

    public PlateService(
        IMessageBus messageBus,
        ISynchronizationTaskRepository synchronizationTaskRepository,
        IFlashPlateInfoRepository flashPlateInfoRepository,
        IFlashPlateRepository flashPlateRepository,
        IFlashTaskRepository flashTaskRepository,
        IPlateSuiteService plateSuiteService,
        ILoggedUserService loggedUserService,
        IRepositoryBridge repositoryBridge,
        ITaskSequencer taskSequencer,
        IFlashPlateUpdateNotifier flashPlateUpdateNotifier,
        IHardwareInfo hardwareInfo,
        ICSWLogger logger)
    {
        _messageBus = messageBus;
        _synchronizationTaskRepository = synchronizationTaskRepository;
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _flashPlateRepository = flashPlateRepository;
        _flashTaskRepository = flashTaskRepository;
        _plateSuiteService = plateSuiteService;
        _loggedUserService = loggedUserService;
        _repositoryBridge = repositoryBridge;
        _taskSequencer = taskSequencer;
        _flashPlateUpdateNotifier = flashPlateUpdateNotifier;
        _hardwareInfo = hardwareInfo;
        _logger = logger;
    }

    /// <summary>
    /// Old data whose status is not PlateCreateDuplicate returns Success without posting anything.
    /// Only missing old data, or old data marked as duplicate, reaches GeneratePlate.
    /// </summary>
    public async Task<ServiceResponse<string>> CreatePlateAsync(FlashPlateInfo plateNewData, FlashPlateInfo? plateOldData = null)
    {
        if (plateOldData is not null && !PlateExist(plateOldData))
        {
            _logger.LogInfo($"Plate {plateNewData.Uuid} with barcode {plateNewData.Barcode} were already created in status {plateNewData.Status}");
            return new ServiceResponse<string>(ServiceResponseCode.Success);
        }

        return await GeneratePlate(plateNewData, plateOldData);
    }

    /// <summary>
    /// This is the inverse guard of CreatePlateAsync: old data marked PlateCreateDuplicate is
    /// rejected by throwing a ServiceException instead of returning an error response.
    /// </summary>
    public async Task<ServiceResponse<string>> EditPlateAsync(FlashPlateInfo plateNewData, FlashPlateInfo plateOldData)
    {
        if (plateOldData is not null && PlateExist(plateOldData))
        {
            _logger.LogError($"Cannot create plate on edit endpoint {ServiceResponseCode.WrapperInternalError}");
            throw new ServiceException(ServiceResponseCode.WrapperInternalError, $"Cannot create plate on edit endpoint {ServiceResponseCode.WrapperInternalError}");
        }

        return await GeneratePlate(plateNewData, plateOldData);
    }

    /// <summary>
    /// Always returns a non-null info. Any failure (empty barcode, suite lookup failure, pending
    /// sync task, lock failure) yields a ToPlateInfoFailRetrieval placeholder carrying the relevant
    /// error code. It can also write the final code back into plate.ErrorStatus.
    /// </summary>
    public async Task<FlashPlateInfo> GetPlateInfo(IPlate plate)
    {
        FlashPlateInfo plateInfo;
        if (string.IsNullOrEmpty(plate.PlateInfo.Barcode))
        {
            plateInfo = ToPlateInfoFailRetrieval(plate);
        }
        else
        {
            // Starts as Success so that paths which never try a lock still copy the computed error
            // status into the plate at the end.
            var lockRet = ServiceResponseCode.Success;
            var (result, responseCode) = await _plateSuiteService.GetPlateInfoFromSuite(plate.PlateInfo.Barcode);
            plateInfo = result;
            if (plateInfo is null)
            {
                plateInfo = ToPlateInfoFailRetrieval(plate);
                plateInfo.ErrorStatus = responseCode;
            }
            else
            {
                _logger.LogInfo("Checking plate synchronization tasks. UUID= " + plateInfo.Uuid);
                // Pending unlock or queued synchronization tasks block locking. The suite result
                // is replaced by a placeholder with PlateLockRejectedHasPendingTask.
                var hasPendingTask = _synchronizationTaskRepository.HasPlateUnlockOrQueuedTasks(plateInfo.Uuid);
                if (hasPendingTask)
                {
                    _logger.LogWarn("Plate lock rejected. Plate has synchronization tasks.");
                    plateInfo = ToPlateInfoFailRetrieval(plate);
                    plateInfo.ErrorStatus = ServiceResponseCode.PlateLockRejectedHasPendingTask;
                }
                else
                {
                    plateInfo.ErrorStatus = responseCode;
                    if (plateInfo.ErrorStatus == ServiceResponseCode.Success)
                    {
                        // An expired status already on the IPlate overrides the suite's Success
                        // only when an expiry date is known. That date is carried into the info.
                        if (plate.ErrorStatus == ServiceResponseCode.PlateIsExpired)
                        {
                            if (plate.Metadata.ExpiryDate != null)
                            {
                                plateInfo.ErrorStatus = plate.ErrorStatus;
                                plateInfo.ExpirationDate = (DateTime)plate.Metadata.ExpiryDate;
                            }
                        }
                            
                        var lockedPlate = await _plateSuiteService.TryGetPlateLockAsync(plateInfo);
                        lockRet = lockedPlate.ErrorStatus;
                        // ExperimentNotCompleted and PlateIsExpired are accepted like Success. The
                        // steps run as post, sequence run steps, notify the repository bridge,
                        // then queue the lock task. Queuing throws InvalidOperationException if
                        // the uuid has no flash plate id in the repository.
                        if (lockRet is ServiceResponseCode.Success or ServiceResponseCode.ExperimentNotCompleted or ServiceResponseCode.PlateIsExpired)
                        {
                            await _plateSuiteService.PostPlate(lockedPlate);
                            ValidateAndSetPlateTasks(lockedPlate);
                            _repositoryBridge.NotifyPlateAdded(lockedPlate);
                            await QueueLockPlateTask(lockedPlate.Uuid);
                            plateInfo = lockedPlate;
                        }
                        else
                        {
                            // When the lock fails, a placeholder is returned that carries the lock
                            // error instead of the suite data.
                            plateInfo = ToPlateInfoFailRetrieval(plate);
                            plateInfo.ErrorStatus = lockRet;
                        }
                    }
                }
            }

            switch (plate.ErrorStatus)
            {
                // Top-seal timeout errors already on the IPlate take precedence over any status
                // computed above, including a successful lock.
                case ServiceResponseCode.SealTopSealNotDetectedTimedOut or ServiceResponseCode.SealTopSealErrorPlateNotSealedTimedOut:
                    plateInfo.ErrorStatus = plate.ErrorStatus;
                    break;
            }

            // This is here specifically to not overwrite the previous setting in case of a sealing error
            if (lockRet == ServiceResponseCode.Success)
            {
                // For example, a lock answered with PlateIsExpired leaves lockRet not Success, so
                // the plate keeps its own status while the returned info shows the expiry.
                plate.ErrorStatus = plateInfo.ErrorStatus;
            }
        }

        return plateInfo;
    }

    /// <summary>
    /// Lock and unlock tasks differ only in the activity. Both are created as Queued through
    /// CreateSynchronizationTask.
    /// </summary>
    public async Task QueueLockPlateTask(string plateUuid)
    {
        await CreateSynchronizationTask(plateUuid, SynchronizationActivityEnum.PlateLock);
    }

    public async Task QueueUnlockPlateTask(string plateUuid)
    {
        await CreateSynchronizationTask(plateUuid, SynchronizationActivityEnum.PlateUnlock);
    }

    /// <summary>
    /// Uses the sequencer's copy of the plate found by barcode. Duplicate and reference-plate
    /// creation errors on it are reset to Success. The sequencer's answer to the new run steps then
    /// becomes the info's error status.
    /// </summary>
    public void ValidateAndSetPlateTasks(FlashPlateInfo plateInfo)
    {
        _logger.LogDebug($"Validating and set plate status for {plateInfo.Barcode}, current status: {plateInfo.ErrorStatus}.");
        var plateThatWillRun = _taskSequencer.GetPlate(plateInfo.Barcode);
        switch (plateThatWillRun.ErrorStatus)
        {
            case ServiceResponseCode.PlateCreateDuplicate or ServiceResponseCode.PlateCreateRefPlate:
                plateThatWillRun.ErrorStatus = ServiceResponseCode.Success;
                break;
        }

        // Only steps still NotCompleted are handed over. For example, three steps with the first
        // Completed pass two to the sequencer.
        var notCompletedRunSteps = plateInfo.DpcrRunSteps.FindAll(x => x.Status == TaskState.NotCompleted);
        plateInfo.ErrorStatus = _taskSequencer.SetRunStepsAndUuid(plateInfo.Barcode, plateInfo.Uuid, notCompletedRunSteps);
        // When the sequencer reports expiry, the expiry date is taken from the sequencer plate's
        // metadata, if it has one.
        if (plateInfo.ErrorStatus == ServiceResponseCode.PlateIsExpired)
        {
            if (plateThatWillRun.Metadata.ExpiryDate != null)
            {
                plateInfo.ExpirationDate = (DateTime)plateThatWillRun.Metadata.ExpiryDate;
            }
        }
    }

    /// <summary>
    /// Validation errors and suite error statuses are returned as responses. Name-duplicate,
    /// reference-plate, pending-unlock and unexpected failures are thrown as ServiceException
    /// instead.
    /// </summary>
    private async Task<ServiceResponse<string>> GeneratePlate(FlashPlateInfo plateNewData, FlashPlateInfo? plateOldData = null)
    {
        _logger.LogInfo(plateOldData is null
            ? "Create new plate definition with barcode " + plateNewData.Barcode + " for Suite."
            : "Create new plate definition with barcode " + plateNewData.Barcode + " for plate inside instrument.");

        var errorCode = PreValidate(plateNewData, out var errorMessage);
        if (errorCode != ServiceResponseCode.Success)
        {
            return new ServiceResponse<string>(errorCode, errorMessage);
        }

        // A missing source marks a brand-new plate: the uuid is blanked and the source becomes a
        // Plate-type source with an empty id. The blank uuid later triggers SetPlateOwner unless
        // old data supplies one.
        if (plateNewData.Source is null)
        {
            plateNewData.Uuid = "";
            plateNewData.Source = new FlashUuidSource
            {
                SourceType = FlashUuidSourceType.Plate,
                SourceId = ""
            };
        }

        // Old data overrides uuid, type, geometry, dates, error status and owners. An edit
        // therefore keeps the existing identity, and the copied error status later feeds
        // PlateExist.
        if (plateOldData is not null)
        {
            plateNewData.Uuid = plateOldData.Uuid;
            plateNewData.PlateType = plateOldData.PlateType;
            plateNewData.NumberOfRows = plateOldData.NumberOfRows;
            plateNewData.NumberOfColumns = plateOldData.NumberOfColumns;
            plateNewData.ExpirationDate = plateOldData.ExpirationDate;
            plateNewData.ModificationDate = plateOldData.ModificationDate;
            plateNewData.ErrorStatus = plateOldData.ErrorStatus;
            plateNewData.PlateOwners = plateOldData.PlateOwners;
        }

        if (string.IsNullOrWhiteSpace(plateNewData.Uuid))
        {
            SetPlateOwner(plateNewData);
        }

        try
        {
            _logger.LogInfo($"CreateSuitePlateExperiment with name: {plateNewData.Name}, barcode: {plateNewData.Barcode}");
            var createdPlate = await _plateSuiteService.PostPlateAsync(plateNewData);
            // errorMessage is always empty here because PreValidate passed, so these exceptions
            // carry only their code.
            if (createdPlate.ErrorStatus == ServiceResponseCode.PlateCreateNameDuplicate)
            {
                throw new ServiceException(ServiceResponseCode.PlateCreateNameDuplicate, errorMessage);
            }

            if (createdPlate.ErrorStatus == ServiceResponseCode.PlateCreateRefPlate)
            {
                throw new ServiceException(ServiceResponseCode.PlateCreateRefPlate, errorMessage);
            }

            switch (createdPlate.ErrorStatus)
            {
                // This guarded case must come before the plain Success case. An executed plate
                // being edited has its run steps, description and name restored from the old data
                // and reports PlateCreateCannotEdit without touching local storage.
                case ServiceResponseCode.Success when createdPlate.Status == FlashPlateStatus.Executed && plateOldData is not null:
                    plateNewData.DpcrRunSteps = plateOldData.DpcrRunSteps;
                    plateNewData.Description = plateOldData.Description;
                    plateNewData.Name = plateOldData.Name;
                    return new ServiceResponse<string>(ServiceResponseCode.PlateCreateCannotEdit, string.Empty);
                case ServiceResponseCode.Success:
                    plateNewData.Uuid = createdPlate.Uuid;
                    _logger.LogInfo($"Created new plate with name: {createdPlate.Name}, uuid: {createdPlate.Uuid}");
                    break;
                default:
                    _logger.LogError($"Create plate finished with error status: {createdPlate.ErrorStatus}");
                    return new ServiceResponse<string>(createdPlate.ErrorStatus, string.Empty);
            }
        }
        catch (Exception ex) when (ex is not ServiceException)
        {
            // The exception filter lets the ServiceExceptions thrown above pass unchanged. Any
            // other exception is rewrapped as WrapperInternalError with its message.
            errorMessage = ex.Message;
            _logger.LogError($"CreateSuitePlateExperiment generic exception: ErrorCode: {ServiceResponseCode.WrapperInternalError}, errorMessage: {errorMessage}");
            throw new ServiceException(ServiceResponseCode.WrapperInternalError, errorMessage);
        }
            
        // Only a plate already known locally by this barcode gets linked, locked and signalled.
        // Otherwise creation ends with Success here.
        var loadedPlateByBarcode = _flashPlateInfoRepository.GetPlateInfoByBarcode(plateNewData.Barcode);
        if (loadedPlateByBarcode is not null)
        {
            _flashPlateInfoRepository.UpdatePlateInfoByBarcode(plateNewData.Barcode, plateNewData);
            _logger.LogInfo("Linked loaded plate with newly created plate " + plateNewData.Uuid + " by barcode " + plateNewData.Barcode);

            // Unlock tasks still pending for this uuid abort the flow before any lock attempt.
            if (_flashTaskRepository.HasPendingUnlockTasks(plateNewData.Uuid))
            {
                _logger.LogWarn("Plate lock rejected. Plate has synchronization tasks.");
                throw new ServiceException(ServiceResponseCode.PlateLockRejectedHasPendingTask, errorMessage);
            }

            var lockedPlate = await _plateSuiteService.TryGetPlateLockAsync(plateNewData);

            // Unlike GetPlateInfo, PlateIsExpired is not accepted here, so an expired lock result
            // neither notifies the bridge nor queues a lock task.
            if (lockedPlate.ErrorStatus is ServiceResponseCode.Success or ServiceResponseCode.ExperimentNotCompleted)
            {
                // The bridge is notified only when the new data is not marked
                // PlateCreateDuplicate, which can be copied from the old data.
                if (!PlateExist(plateNewData))
                {
                    _repositoryBridge.NotifyPlateAdded(lockedPlate);
                }
            
                await QueueLockPlateTask(lockedPlate.Uuid);
            }
            
            // Runs whatever the lock outcome, so the sequencer's status replaces the lock's error
            // status on lockedPlate before the LED and notification steps.
            ValidateAndSetPlateTasks(lockedPlate);
            var plateInfo = _taskSequencer.GetPlate(lockedPlate.Barcode);
            // Verify if Seal top seal is used to update error for plate that has been pick from another one
            PlateAutomaticSealerHelper.SetTopSealErrorIfNeeded(plateInfo, lockedPlate, _hardwareInfo.DrawerModules);
            
            // The LED step error is the last run step's error, or Success when there are no run
            // steps.
            await _messageBus.PublishRequest(new LedEventRequest(plateInfo.InitialPosition,
                lockedPlate.PlateStatus,
                lockedPlate.ErrorStatus,
                lockedPlate.DpcrRunSteps.LastOrDefault()?.ErrorStatus ?? ServiceResponseCode.Success));

            await _flashPlateUpdateNotifier.NotifyUpdatePlateByBarcode(lockedPlate.Barcode, lockedPlate);
        }

        return new ServiceResponse<string>(ServiceResponseCode.Success, string.Empty);
    }

    /// <summary>
    /// A plate counts as existing only when its error status is PlateCreateDuplicate. A null plate
    /// yields false.
    /// </summary>
    private static bool PlateExist(FlashPlateInfo? plate)
    {
        return plate?.ErrorStatus == ServiceResponseCode.PlateCreateDuplicate;
    }

    /// <summary>
    /// Checks run in the order barcode, name, run steps, and the first failure is returned with its
    /// message. A null plate fails on the barcode check, so the later checks can dereference it.
    /// </summary>
    private ServiceResponseCode PreValidate(FlashPlateInfo? flashPlate, out string errorMessage)
    {
        if (string.IsNullOrEmpty(flashPlate?.Barcode))
        {
            errorMessage = "Barcode is empty.";
            return ServiceResponseCode.PlateCreateBarcodeEmpty;
        }

        if (string.IsNullOrEmpty(flashPlate.Name))
        {
            errorMessage = "Name is empty.";
            return ServiceResponseCode.PlateCreateNameEmpty;
        }

        if (flashPlate.DpcrRunSteps is null || flashPlate.DpcrRunSteps.Count == 0)
        {
            errorMessage = "dPcr Run Steps is empty.";
            return ServiceResponseCode.PlateCreateRunStepsEmpty;
        }

        errorMessage = string.Empty;
        return ServiceResponseCode.Success;
    }

    /// <summary>
    /// Adds the logged-in user once, matched by name. Nothing is added when there is no user name
    /// or the name is already an owner.
    /// </summary>
    private void SetPlateOwner(FlashPlateInfo plate)
    {
        var userName = _loggedUserService.UserName;
        if (string.IsNullOrWhiteSpace(userName) ||
            plate.PlateOwners.FirstOrDefault(x => x.Name == userName) is not null) return;
        plate.PlateOwners.Add(new PlateOwner(userName, _loggedUserService.UserId));
    }

    /// <summary>
    /// A null or empty uuid creates the task without a FlashPlateId. Otherwise the id lookup must
    /// succeed or InvalidOperationException is thrown before anything is stored.
    /// </summary>
    private async Task CreateSynchronizationTask(string? plateUuid, SynchronizationActivityEnum synchronizationActivity)
    {
        var synchronizationTask = new SynchronizationTask
        {
            SynchronizationActivity = synchronizationActivity,
            SynchronizationStatus = SynchronizationStatusEnum.Queued,
            RunStepId = -1
        };

        if (!string.IsNullOrEmpty(plateUuid))
        {
            synchronizationTask.FlashPlateId = await _flashPlateRepository.GetFlashPlateId(plateUuid) ??
                                               throw new InvalidOperationException("Plate " + plateUuid + " not found in DB!");
        }

        await _synchronizationTaskRepository.CreateAsync(synchronizationTask);
    }

    /// <summary>
    /// A missing microplate reference gives 0 rows, 0 columns and a null type. A missing expiry
    /// gives DateTime.MinValue. The empty run-step list keeps callers free of null checks, and the
    /// unset uuid is what marks the retrieval as failed.
    /// </summary>
    private static FlashPlateInfo ToPlateInfoFailRetrieval(IPlate plate)
    {
        var plateReference = plate.PlateInfo.MicroplateReference;
        return new FlashPlateInfo
        {
            Barcode = plate.PlateInfo.Barcode,
            NumberOfColumns = plateReference?.ColDefinition.Count ?? 0,
            NumberOfRows = plateReference?.RowDefinition.Count ?? 0,
            PlateType = plateReference?.PlateType,
            ErrorStatus = plate.ErrorStatus,
            ExpirationDate = plate.Metadata.ExpiryDate ?? DateTime.MinValue,
            DpcrRunSteps = new List<RunStepBase>(0),
            PlateStatus = plate.ExecutionState
            //Do not set uuid, it means failed to retrieve plate info from suite.
        };
    }
}
