/*
 * Assembles the list of error responses for the instrument. Plate records for each drawer are
 * scanned and grouped by error code into lists of plate names. These are followed by a pending
 * plate-presence error, faults of each hardware module and drawer slot, image-transfer failures
 * from the image transfer manager, and finally a disk-full flag. The plate-presence error is
 * pushed in by the operator's InvalidDrawerPlatePresence event and kept until that event fires
 * again. The name map serves as both the grouping buffer and the lock object, so the event handler
 * cannot change the presence error while a plate scan is building its result.
 */
namespace Flash.Features.Business.InternalReporting.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Common.Services.HardwareInfo.Abstractions;
    using Common.ServiceResponse;
    using DataModel.Modules;
    using DataModel.Plates;
    using DataModel.Service;
    using Features.Business.InternalReporting.Abstractions;
    using Features.Business.PlateProcessing.Operator.Operator;
    using Features.Business.ResourcesAvailability.Abstractions;
    using Module.Common.States;
    using Storages.PlateStore.Abstractions;

    public sealed class FlashErrorNotification : IFlashErrorNotification
    {
        private readonly IResourcesAvailabilityChecker _resourcesAvailabilityChecker;
        private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
        /// <summary>
        /// Maps each aggregated error code to the plate names that produced it. It is cleared at
        /// the start of every GetErrorNotification call and is also the lock shared with the event
        /// handler.
        /// </summary>
        private readonly Dictionary<ServiceResponseCode, List<string>> _errorStatusHelper = new();
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IImageTransferManager _imageTransferManager;
        /// <summary>
        /// Last plate-presence error received from the operator event, which stays set across calls
        /// until the event delivers null.
        /// </summary>
        private EjectRetractResponseWithSlot? _errorDrawerPlatePresence;

        public FlashErrorNotification(
            IHardwareInfo hardwareInfo,
            IFlashPlateInfoRepository flashPlateInfoRepository,
            NormalOperator normalOperator,
            IResourcesAvailabilityChecker resourcesAvailabilityChecker,
            IImageTransferManager imageTransferManager)
        {
            _hardwareInfo = hardwareInfo;
            _flashPlateInfoRepository = flashPlateInfoRepository;
            _resourcesAvailabilityChecker = resourcesAvailabilityChecker;
            _imageTransferManager = imageTransferManager;
            // Subscribes at construction, so presence errors raised by the operator are captured
            // from then on.
            normalOperator.InvalidDrawerPlatePresence += InvalidDrawerPlatePresence;
        }

        public IEnumerable<IServiceResponse> GetErrorNotification()
        {
            List<IServiceResponse> errorStatus = new List<IServiceResponse>();
            // The lock covers clearing and refilling the name map and reading the presence error,
            // so a scan and an event update cannot interleave.
            lock (_errorStatusHelper)
            {
                _errorStatusHelper.Clear();

                // Both counters are 1-based positions used only for a fallback plate name. The
                // slot counter restarts for each drawer and also counts skipped plates, so it
                // matches the plate's position in the repository's sequence.
                var drawerCounter = 0;
                var plateProcessedCounter = 0;

                foreach (var drawerModule in _hardwareInfo.DrawerModules)
                {
                    ++drawerCounter;
                    plateProcessedCounter = 0;
                    foreach (var plate in _flashPlateInfoRepository.GetPlatesByDrawerId(drawerModule.ID))
                    {
                        ++plateProcessedCounter;
                        /* If plate is not present in the drawer or we dont have error code for this plate
                           continue with processing next plate */
                        if (plate == null
                            || plate.ErrorStatus == ServiceResponseCode.PlatePlateNotReadyForProcessing
                            && plate.DpcrRunSteps.All(s => s.ErrorStatus == ServiceResponseCode.None))
                        {
                            // && binds tighter than ||, so a plate is skipped when it is null, or
                            // when it is marked not ready for processing and none of its run steps
                            // has an error. A plate with no run steps also satisfies All.
                            continue;
                        }

                        // A plate without a name is labelled by its position: the third plate of
                        // the second drawer becomes ">> Drawer 2 slot 3 <<".
                        var plateName = string.IsNullOrEmpty(plate.Name)
                            ? $">> Drawer {drawerCounter} slot {plateProcessedCounter} <<"
                            : plate.Name;

                        switch (plate.ErrorStatus)
                        {
                            // Plate-level failures are reported directly under their own code.
                            case ServiceResponseCode.FailedToAssignBarcodeToPlate:
                            case ServiceResponseCode.PlateLockError:
                            case ServiceResponseCode.FailedToMovePlateFromDrawer:
                            case ServiceResponseCode.PlateProcessingInterrupted:
                            case ServiceResponseCode.PlateGivesNoBarcodeForScanner:
                            case ServiceResponseCode.FailedToOpenBarcodesFile:
                            case ServiceResponseCode.FailedToAssignCustomBarcodeToPlate:
                                AddErrorStatusWithPlateName(plate.ErrorStatus, plateName);
                                break;
                            default:
                                // Run steps are examined only for plates still in a drawer that
                                // have at least one run step and whose own status is None, or that
                                // have a step in the image-transfer range.
                                if (plate.PlateStatus != PlateState.ProcessedAndRemovedFromDrawer
                                    && (plate.ErrorStatus == ServiceResponseCode.None || plate.DpcrRunSteps.Any(s => s.ErrorStatus >= ServiceResponseCode.ImageTransferError && s.ErrorStatus <= ServiceResponseCode.ImageTransferEnd))
                                    && plate.DpcrRunSteps.Count > 0)
                                {
                                    // When the last run step has no error, nothing is reported for
                                    // the plate, even if earlier steps failed.
                                    if (plate.DpcrRunSteps[plate.DpcrRunSteps.Count - 1].ErrorStatus == ServiceResponseCode.None)
                                    {
                                        break;
                                    }

                                    var errorFound = false;
                                    // Walks back from the newest step and stops at the first step
                                    // whose code falls in a known range. Steps outside all ranges
                                    // match no case, and the walk moves on to the previous step.
                                    // For example, steps [a PCR-range error, TCModuleInterrupted]
                                    // skip TCModuleInterrupted and then record PCRProcessingFailed
                                    // for the plate.
                                    for (var i = plate.DpcrRunSteps.Count - 1; i >= 0 && !errorFound; i--)
                                    {
                                        var runStep = plate.DpcrRunSteps[i];

                                        switch (runStep.ErrorStatus)
                                        {
                                            // These continue statements continue the for loop,
                                            // skipping steps with no error or with an interruption
                                            // code so that an earlier error can be found.
                                            case <= ServiceResponseCode.None or ServiceResponseCode.TCModuleInterrupted:
                                            case ServiceResponseCode.PrePCRProcessingInterrupted:
                                                continue;
                                            case >= ServiceResponseCode.PreProcessingError and <= ServiceResponseCode.PreProcessingEnd:
                                                AddErrorStatusWithPlateName(ServiceResponseCode.PlateFailedToMove, plateName);
                                                errorFound = true;
                                                break;
                                            case >= ServiceResponseCode.PCRProcessingError and <= ServiceResponseCode.PCRProcessingEnd:
                                                AddErrorStatusWithPlateName(ServiceResponseCode.PCRProcessingFailed, plateName);
                                                errorFound = true;
                                                break;
                                            case >= ServiceResponseCode.ImageTransferError and <= ServiceResponseCode.ImageTransferEnd:
                                                // These three image-transfer codes add no plate
                                                // entry here, because ApplyImageTransferErrors
                                                // reports them using barcode lists from the image
                                                // transfer manager. The walk still stops at such a
                                                // step.
                                                if (runStep.ErrorStatus != ServiceResponseCode.ImageTransfer_ProcessFailed && runStep.ErrorStatus != ServiceResponseCode.ImageTransfer_UnknownError && runStep.ErrorStatus != ServiceResponseCode.ImageTransfer_NotificationFailed)
                                                {
                                                    AddErrorStatusWithPlateName(ServiceResponseCode.ImageCaptureFailed, plateName);
                                                }

                                                errorFound = true;
                                                break;
                                        }
                                    }
                                }

                                break;
                        }
                    }
                }

                /* At this place we have list of errors for all plates
                   currently stored inside flash */
                errorStatus.AddRange(GetListErrorStatusWithPlateName());

                // Read inside the lock that the event handler also takes, so it reflects a
                // completed update.
                if (_errorDrawerPlatePresence is not null)
                {
                    errorStatus.Add(new ServiceResponse<EjectRetractResponseWithSlot>(ServiceResponseCode.PlateIsNotPresent, _errorDrawerPlatePresence));
                }
            }

            if (_hardwareInfo is not null)
            {
                // Module checks run outside the lock. Each faulted module adds one response,
                // carrying the module's own error code when it has one.
                if (_hardwareInfo.HandModule.CurrentState == ModuleState.Faulted)
                {
                    errorStatus.Add(GetModuleErrorResponse(_hardwareInfo.HandModule.ErrorCode, ServiceResponseCode.HandModuleFaulted));
                }

                if (_hardwareInfo.PrimerRollerModule.CurrentState == PrimerRollerModuleState.Faulted)
                {
                    errorStatus.Add(GetModuleErrorResponse(_hardwareInfo.PrimerRollerModule.ErrorCode, ServiceResponseCode.PrimerRollerModuleFaulted));
                }

                if (_hardwareInfo.ImagerModule.CurrentState == ModuleState.Faulted)
                {
                    errorStatus.Add(GetModuleErrorResponse(_hardwareInfo.ImagerModule.ErrorCode, ServiceResponseCode.ImagerModuleFaulted));
                }

                if (_hardwareInfo.BarcodeScannerModule.CurrentState == ModuleState.Faulted)
                {
                    errorStatus.Add(GetModuleErrorResponse(_hardwareInfo.BarcodeScannerModule.ErrorCode, ServiceResponseCode.BarcodeScannerModuleFaulted));
                }

                foreach (var tcModule in _hardwareInfo.ThermoCyclerModules)
                {
                    if (tcModule.CurrentState == TCModuleState.Faulted)
                    {
                        errorStatus.Add(GetModuleErrorResponse(tcModule.ErrorCode, ServiceResponseCode.TCModuleFaulted));
                    }
                }

                foreach (var drawerModule in _hardwareInfo.DrawerModules)
                {
                    if (drawerModule.CurrentState == DrawerModuleState.Faulted)
                    {
                        errorStatus.Add(GetModuleErrorResponse(drawerModule.ErrorCode, ServiceResponseCode.DrawerModuleFaulted));
                    }

                    // Each drawer slot with a non-None error adds its own response, whether or not
                    // the drawer itself is faulted. Because the slot code is never None here, it
                    // is used as is.
                    foreach (var slotError in drawerModule.SlotsErrorCode)
                    {
                        if (slotError == ServiceResponseCode.None)
                        {
                            continue;
                        }

                        errorStatus.Add(GetModuleErrorResponse(slotError, ServiceResponseCode.DrawerModuleFaulted));
                    }
                }
            }

            ApplyImageTransferErrors(errorStatus);

            // Disk space is checked last, so a DiskFull response, when present, is the final
            // entry.
            if (!_resourcesAvailabilityChecker.HasFreeDiskSpaceToRunAllPlates())
            {
                errorStatus.Add(new ServiceResponse<bool>(ServiceResponseCode.DiskFull, false));
            }

            return errorStatus;
        }

        /// <summary>
        /// PlateLockError is recorded once with an empty name list, so it reports only that a lock
        /// error happened. Every other code collects plate names in scan order, and a name that
        /// appears twice is stored twice.
        /// </summary>
        private void AddErrorStatusWithPlateName(ServiceResponseCode responseCode, string plateName)
        {
            if (!_errorStatusHelper.ContainsKey(responseCode))
            {
                if (responseCode == ServiceResponseCode.PlateLockError)
                {
                    _errorStatusHelper[responseCode] = new List<string>();
                }
                else
                {
                    var list = new List<string> { plateName };
                    _errorStatusHelper.Add(responseCode, list);
                }
            }
            else
            {
                if (responseCode == ServiceResponseCode.PlateLockError)
                {
                    return; // Do not need to add another plate for PlateLockError
                }

                // The lookup returns the list already stored, so the reassignment puts back the
                // same instance.
                if (_errorStatusHelper.TryGetValue(responseCode, out var newList))
                {
                    newList.Add(plateName);
                    _errorStatusHelper[responseCode] = newList;
                }
            }
        }

        /// <summary>
        /// Adds up to three responses, one for each image-transfer failure kind that has at least
        /// one barcode, each carrying the manager's list.
        /// </summary>
        private void ApplyImageTransferErrors(List<IServiceResponse> errorStatus)
        {
            var errors = _imageTransferManager.GetPlateBarcodesForImageTransferFailed();
            if (errors.Any())
            {
                errorStatus.Add(new ServiceResponse<List<string>>(ServiceResponseCode.ImageTransfer_ProcessFailed, errors));
            }

            var unknownErrors = _imageTransferManager.GetPlateBarcodesForGenericImageTransferError();
            if (unknownErrors.Any())
            {
                errorStatus.Add(new ServiceResponse<List<string>>(ServiceResponseCode.ImageTransfer_UnknownError, unknownErrors));
            }

            var notificationErrors = _imageTransferManager.GetPlateBarcodesForImageTransferNotificationFails();
            if (notificationErrors.Any())
            {
                errorStatus.Add(new ServiceResponse<List<string>>(ServiceResponseCode.ImageTransfer_NotificationFailed, notificationErrors));
            }
        }

        private IEnumerable<IServiceResponse> GetListErrorStatusWithPlateName()
        {
            var list = new List<IServiceResponse>();
            // Enumerates a snapshot of the map. Because the map is cleared at each call, later
            // calls create new lists and leave the returned ones unchanged.
            foreach (var item in _errorStatusHelper.ToArray())
            {
                if (_errorStatusHelper.TryGetValue(item.Key, out var value))
                {
                    list.Add(new ServiceResponse<List<string>>(item.Key, value));
                }
            }

            return list;
        }

        /// <summary>
        /// Prefers the module's specific code and falls back to the generic fault code when that
        /// code is None. For example, a faulted hand with ErrorCode None yields HandModuleFaulted.
        /// The payload is always false.
        /// </summary>
        private ServiceResponse GetModuleErrorResponse(ServiceResponseCode moduleErrorCode, ServiceResponseCode defaultErrorCode)
        {
            ServiceResponseCode errorCode = moduleErrorCode == ServiceResponseCode.None ? defaultErrorCode : moduleErrorCode;
            return new ServiceResponse<bool>(errorCode, false);
        }

        /// <summary>
        /// A null argument clears the stored presence error. Otherwise a new instance is built from
        /// the argument's slots, module name, drawer ID and status, with its last constructor
        /// argument set to null.
        /// </summary>
        private void InvalidDrawerPlatePresence(object? sender, EjectRetractResponseWithSlot args)
        {
            lock (_errorStatusHelper)
            {
                _errorDrawerPlatePresence = args == null
                    ? null
                    : new EjectRetractResponseWithSlot(args.Slots, args.ModuleName, args.DrawerID, args.Status, null);
            }
        }
    }
}
