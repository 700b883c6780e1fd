/*
 * Keeps one plate sequencer per drawer slot and reacts to the operator's task-state events.
 * Barcode scans create, replace, move or drop plates. Drawer openings drop plates whose slot no
 * longer reports a barcode. Plate-bound task updates go to the sequencer that owns the plate.
 * Public calls attach validated run steps (converted to tasks) to a plate, and start, abort, reset
 * or reorder plates. After runs start, tasks settle or plates abort, each plate's next task is
 * dequeued and appended to the operator. Nearly every method takes the hardware modules lock,
 * often again from inside an already-locked call.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Microplate;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Abstractions.RunStepToTaskConverter.RunSteps;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;
using Flash.Features.Business.PlateProcessing.Core.PlateSequencer;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Module.Drawer;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Newtonsoft.Json;
using Flash.Configuration;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using MediatR;


namespace Flash.Features.Business.PlateProcessing.Core.TaskSequencer
{
    /// <summary>
    /// Bridges the operator, which executes tasks and reports their state, with the per-plate
    /// sequencers that hold run steps, execution state, error status and priority.
    /// </summary>
    public sealed class TaskSequencer : ITaskSequencer, IPlatePriorityController
    {
        #region Dependencies

        private readonly IAuditTrailService _auditTrailService;
        private readonly ICSWLogger _logger;

        /// <summary>
        /// Indexed by drawer ID both directly and in GetPlateIndex, so the array order defines each
        /// drawer's ID and the layout of the flat slot indexes.
        /// </summary>
        private readonly IDrawerState[] _drawerStates;
        private readonly ILoggedUserService _loggedUserService;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IMessageBus _messageBus;
        private readonly IMicroplateReferenceRepository _microplateReferenceRepository;
        private readonly INormalOperator _operator;
        private readonly IProfileValidator _profileValidator;
        private readonly IRunStepToTaskConverter _runStepToTaskConverter;

        /// <summary>
        /// Read once at construction, so later configuration changes are not seen;
        /// IsCalibrationPlate checks plate types against it.
        /// </summary>
        private readonly CalibrationPlateTypeConfigJson _calibrationPlateTypes;

        /// <summary>
        /// Holds one entry per slot across all drawers; an entry's position is the flat index from
        /// GetPlateIndex.
        /// </summary>
        private readonly PlateSequencersContainer _platesContainer;

        #endregion

        #region Event Declarations

        /// <summary>
        ///     Raised when a new calibration plate is detected in the Drawer.
        /// </summary>
        public event EventHandler<IPlate> CalibrationPlateAdded;

        /// <summary>
        ///     Raised when a new plate is detected in the Drawer.
        /// </summary>
        public event EventHandler<IPlate> PlateAdded;

        /// <summary>
        ///     Raised when an already-registered plate is no longer detected in the Drawer.
        /// </summary>
        public event EventHandler<PlateRemovedEventArgs> PlateRemoved;

        /// <summary>
        ///     Raised when an already-registered plate needs to reload its plate info.
        /// </summary>
        public event EventHandler<IPlate> ReloadPlateInfo;

        /// <summary>
        ///     Raised when a running an already-registered plate is no longer detected in the Drawer.
        /// </summary>
        public event EventHandler<IPlate> RunningPlateRemovedFromDrawer;

        /// <summary>
        ///     Raised when the plate state has changed. Useful for Instrument Status List update.
        /// </summary>
        public event EventHandler<PlateStateChangedEventArgs> PlateStateChanged;

        /// <summary>
        /// Raised after any swap of priorities, carrying the drawer, slot and priority of every
        /// occupied slot.
        /// </summary>
        public event EventHandler<PlatePriorityChangedEventArgs> PlatePriorityChanged;

        #endregion

        /// <summary>
        /// The container gets one slot per drawer slot: for example, drawers with 4 and 6 slots
        /// give 10 flat slots. With no instrument modules there are no drawers and no slots.
        /// </summary>
        public TaskSequencer(INormalOperator normalOperator,
            IInstrumentModules instrumentModules,
            IMicroplateReferenceRepository microplateReferenceRepository,
            IProfileValidator profileValidator,
            IRunStepToTaskConverter runStepToTaskConverter,
            ICacheService cacheService,
            ICSWLogger logger,
            IAuditTrailService auditTrailService,
            ILoggedUserService loggedUserService,
            IHardwareInfo hardwareInfo,
            IMessageBus messageBus)
        {
            logger.LogInfo("Creating new instance of the TaskSequencer.");
            _logger = logger;

            _operator = normalOperator;
            // The handler is attached before the container exists; it takes the modules lock
            // before it does any work.
            _operator.TaskStateChanged += Operator_TaskStateChanged;

            // A null module set is replaced by an empty array, so the loops over drawers and the
            // slot sum below still work.
            _drawerStates = instrumentModules?.Drawers ?? Array.Empty<IDrawerState>();
            _microplateReferenceRepository = microplateReferenceRepository;
            _profileValidator = profileValidator;
            _runStepToTaskConverter = runStepToTaskConverter;

            // Stays null when no cache service is supplied.
            _calibrationPlateTypes = cacheService?.GetConfigCacheItem<CalibrationPlateTypeConfigJson>(
                ConfigCacheKey.CalibrationPlateType);

            _auditTrailService = auditTrailService;
            _loggedUserService = loggedUserService;
            _hardwareInfo = hardwareInfo;
            _messageBus = messageBus;

            var totalPlateSlots = _drawerStates.Sum(x => x.SlotCount);
            _platesContainer = new PlateSequencersContainer(totalPlateSlots);
        }

        #region Public methods

        /// <summary>
        /// Attaches run steps to a known plate. The result is the plate's definition/expiry status,
        /// overwritten by each failing step's code, or CommandIsNotPermitted if the plate is
        /// unknown or refuses the tasks.
        /// </summary>
        public ServiceResponseCode SetRunStepsAndUuid(string plateBarcode, string newUuid,
            IReadOnlyList<RunStepBase> runSteps)
        {
            _logger.LogDebug(plateBarcode);

            using var _ = _hardwareInfo.ModulesLock.Lock();
            _logger.LogDebug($"{plateBarcode}, entering lock");

            // An unknown barcode is rejected before anything on the plate changes.
            var plateSequencer = _platesContainer.FindPlateByBarcode(plateBarcode);
            if (plateSequencer == null)
            {
                _logger.LogError(
                    $"Plate {plateBarcode} not found {ServiceResponseCode.CommandIsNotPermitted}");
                return ServiceResponseCode.CommandIsNotPermitted;
            }

            // Only steps that pass profile validation get a task, so this list can be shorter than
            // runSteps.
            var taskRunStepPairList = new List<RunStepTaskPair>();

            // at the beginning, if it has an error => use it as the latest error code. Otherwise use Success.
            // ie. plate not found = error
            var errorStatus = ValidatePlateDefinitionAndExpiry(plateSequencer.PlateInfo.Barcode);

            // The UUID is stored before the steps are judged, so it is kept even when the tasks
            // are later refused.
            plateSequencer.SetUuid(newUuid);

            foreach (var runStep in runSteps)
            {
                // The step's own ErrorStatus is overwritten on every call, so earlier validation
                // results on the same step object are discarded.
                runStep.ErrorStatus = _profileValidator.Validate(runStep, plateSequencer.PlateInfo.MicroplateReference);
                if (runStep.ErrorStatus == ServiceResponseCode.Success)
                {
                    var task = _runStepToTaskConverter.Convert(runStep, plateSequencer.PlateInfo);
                    taskRunStepPairList.Add(new RunStepTaskPair(runStep, task));
                }
                else
                {
                    // A later valid step does not clear this, so the last failing step's code is
                    // what is returned.
                    errorStatus = runStep.ErrorStatus;
                }
            }

            // Uses the first valid prime-and-roll step only; a prime-and-roll step that failed
            // validation has no pair here and is ignored.
            var primeAndRollRunStep =
                taskRunStepPairList.FirstOrDefault(c => c.RunStep is PrimeAndRollRunStep)?.RunStep as
                    PrimeAndRollRunStep;
            var velocityProfile = primeAndRollRunStep?.VelocityProfile;

            // Determine if automatic sealer is used.
            // We're only interested with the moving of sealer (when Prime&Roll in this case).
            var isAutomaticSealerUsed = IsAutomaticSealerUsed(plateSequencer, velocityProfile);
            // The flag is copied onto tasks only when a prime-and-roll profile was named;
            // otherwise tasks keep their own default, while SetTasks below still receives the
            // computed value (false).
            if (velocityProfile != null)
            {
                foreach (var pair in taskRunStepPairList)
                {
                    pair.Task.IsAutomaticSealerUsed = isAutomaticSealerUsed;
                }
            }

            // An expired barcode still lets tasks be set; the status returned stays
            // PlateBarcodeExpired so callers can warn.
            if (errorStatus == ServiceResponseCode.Success || errorStatus == ServiceResponseCode.PlateBarcodeExpired)
            {
                var isTaskSet = plateSequencer.SetTasks(taskRunStepPairList, isAutomaticSealerUsed);
                if (!isTaskSet)
                {
                    _logger.LogError(
                        $"Cannot set tasks for plate {plateBarcode} {ServiceResponseCode.CommandIsNotPermitted}");
                    errorStatus = ServiceResponseCode.CommandIsNotPermitted;
                }
            }
            else
            {
                // Any other error is recorded on the plate and no tasks are set, leaving its
                // previous task list as it was.
                plateSequencer.ErrorStatus = errorStatus;
            }

            _logger.LogDebug($"{plateBarcode}, exiting lock");
            return errorStatus;
        }

        /// <summary>
        /// Finds the velocity profile whose UUID matches case-insensitively in the plate's
        /// microplate reference. Returns true only if that profile exists and has at least one
        /// waypoint; a null profile name or a null reference gives false.
        /// </summary>
        private bool IsAutomaticSealerUsed(PlateSequencer.PlateSequencer plateSequencer, string velocityProfile)
        {
            var profile = plateSequencer.PlateInfo.MicroplateReference?.VelocityProfiles.Find(x =>
                x.Uuid.Equals(velocityProfile, StringComparison.OrdinalIgnoreCase));
            var isAutomaticSealerUsed = profile != null && profile.Waypoints.Any();
            return isAutomaticSealerUsed;
        }

        /// <summary>
        /// Walks every flat slot index, so empty slots are skipped but each occupied plate is
        /// offered for abort.
        /// </summary>
        public void AbortAllRunningPlates()
        {
            _logger.LogInfo("AbortAll");

            using var _ = _hardwareInfo.ModulesLock.Lock();

            for (var i = 0; i < _platesContainer.SlotCount; i++)
            {
                var plateSequencer = _platesContainer.GetPlate(i);

                if (plateSequencer == null)
                {
                    continue;
                }

                // The slot index is passed as the plate's new priority, so aborted plates end up
                // ordered by their slot position.
                AbortPlateSequencer(plateSequencer, i);
            }
        }

        /// <summary>
        /// Aborts one plate by barcode and gives it priority -1.
        /// </summary>
        public void AbortRunningPlate(string barcode)
        {
            _logger.LogInfo(barcode);

            using var _ = _hardwareInfo.ModulesLock.Lock();

            var plateSequencer = _platesContainer.FindPlateByBarcode(barcode);

            AbortPlateSequencer(plateSequencer, -1);
        }

        /// <summary>
        /// Starts every plate that accepts a run, then hands the operator the next task of each
        /// plate.
        /// </summary>
        public void RunAllPlates()
        {
            _logger.LogDebug("ExecuteAll");
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug("Entering lock");

                // Read once and raised for each plate that starts, so each plate in this loop is
                // told the count including the plates started before it in the same pass.
                var runningPlatesCount = _platesContainer.RunningPlatesCount;

                foreach (var plateSequencer in _platesContainer.EnumerateAllSlots())
                {
                    if (plateSequencer?.PlateInfo == null)
                    {
                        continue;
                    }

                    // Refreshes the plate's microplate reference before it starts, so a definition
                    // changed since the scan is used.
                    TryUpdateMicroplateReference(plateSequencer.PlateInfo.Barcode);

                    var plateWillRun = plateSequencer.RunPlate(runningPlatesCount, _loggedUserService.UserName);
                    if (plateWillRun)
                    {
                        runningPlatesCount++;
                    }
                }
            }

            // The operator is fed after the lock block ends; TryFeedOperatorWithNextTasks takes
            // the lock itself.
            _logger.LogDebug("Exiting lock");
            TryFeedOperatorWithNextTasks();
        }

        public void RunPlate(string barcode)
        {
            _logger.LogDebug(barcode);
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"{barcode},entering lock");

                var runningPlatesCount = _platesContainer.RunningPlatesCount;
                var plateSequencer = _platesContainer.FindPlateByBarcode(barcode);

                TryUpdateMicroplateReference(barcode);

                // Unlike RunAllPlates, whether the plate actually started is not used here.
                plateSequencer.RunPlate(runningPlatesCount, _loggedUserService.UserName);
            }
            
            _logger.LogDebug($"{barcode},exiting lock");

            TryFeedOperatorWithNextTasks();
        }

        public IReadOnlyList<IPlate> GetAllPlates()
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            // Entries follow the container's slot enumeration; RunAllPlates treats entries of this
            // same enumeration as possibly null.
            return _platesContainer.EnumerateAllSlots().ToArray();
        }

        public IPlate GetPlate(string barcode)
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            return _platesContainer.FindPlateByBarcode(barcode);
        }

        public bool IsAnyRunningPlates()
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            return _platesContainer.RunningPlatesCount > 0;
        }
        /// <summary>
        /// Moves the plate one step toward a lower priority number; ModifyPriority does the search
        /// and swap.
        /// </summary>
        public ServiceResponseCode IncreasePriority(string plateBarcode)
        {
            return ModifyPriority(plateBarcode, -1);
        }

        /// <summary>
        /// Moves the plate one step toward a higher priority number.
        /// </summary>
        public ServiceResponseCode DecreasePriority(string plateBarcode)
        {
            return ModifyPriority(plateBarcode, 1);
        }

        /// <summary>
        /// Clears only the plate's error status; its execution state and tasks are left alone.
        /// </summary>
        public void ResetPlateErrorStatus(string plateBarcode)
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();

            var plateSequencer = _platesContainer.FindPlateByBarcode(plateBarcode);
            plateSequencer.ErrorStatus = ServiceResponseCode.Success;
        }

        /// <summary>
        /// Puts a plate back to its initial state and revalidates its run steps, but only while no
        /// plate at all is running.
        /// </summary>
        public void ResetPlateState(string plateBarcode)
        {
            _logger.LogDebug(plateBarcode);
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"{plateBarcode},entering lock");

                // Re-enters the modules lock already held here. The early return also skips
                // feeding the operator.
                if (IsAnyRunningPlates())
                {
                    _logger.LogDebug("Ongoing task/plate found, resetting is not allowed!");
                    return;
                }

                var plateSequencer = _platesContainer.FindPlateByBarcode(plateBarcode);
                plateSequencer.ResetPlateState();

                foreach (var runStep in plateSequencer.RunSteps)
                {
                    // Revalidation updates each step's ErrorStatus and logs failures, but the
                    // plate's own ErrorStatus is not changed here.
                    runStep.ErrorStatus = _profileValidator.Validate(runStep, plateSequencer.PlateInfo.MicroplateReference);
                    if (runStep.ErrorStatus != ServiceResponseCode.Success)
                    {
                        _logger.LogDebug($"Run step error - {runStep.ErrorStatus}");
                    }
                }
            }

            _logger.LogDebug("Set state to IDLE," + plateBarcode + ",exiting lock");
            TryFeedOperatorWithNextTasks();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every sequencer made here is hooked to PlateSequencer_PlateStateChanged;
        /// NotifyPlateRemovedAndUnsubscribe is where that hook is removed again.
        /// </summary>
        private PlateSequencer.PlateSequencer CreatePlateAndSubscribe(
            string barcode,
            IMicroplateReference microPlateReference,
            ServiceResponseCode errorStatus,
            PlatePositionAtDrawer initialPosition)
        {
            var plateSequencer =
                new PlateSequencer.PlateSequencer(barcode, microPlateReference, errorStatus, initialPosition, _logger);

            //subscribe event plate state changed
            plateSequencer.PlateStateChanged += PlateSequencer_PlateStateChanged;

            return plateSequencer;
        }

        /// <summary>
        /// Moves a plate past every running plate that directly follows it in priority. For
        /// example, with A at 1, B at 2 and C at 3, A swaps with B and then with C, giving B 1, C
        /// 2, A 3. The loop stops at the first gap in the numbers.
        /// </summary>
        private void DecreasePlatePriority(IPlate plateSequencer)
        {
            _logger.LogDebug($"Automatically decrease plate priority ({plateSequencer.PlateInfo.Barcode})");

            PlateSequencer.PlateSequencer plateSequencerAfter;
            do
            {
                // Re-read on each pass because SwapPriority has just given the plate its
                // neighbour's number.
                var newPriority = plateSequencer.PlateInfo.Priority + 1;
                plateSequencerAfter = _platesContainer.FindRunningPlateByPriority(newPriority);

                if (plateSequencerAfter != null)
                {
                    SwapPriority(plateSequencer, plateSequencerAfter);
                }

            } while (plateSequencerAfter != null);

            // Raised even when no swap happened.
            RaisePlatePriorityChanged();
        }

        /// <summary>
        /// Dequeues at most one task per occupied slot per call and appends them to the operator as
        /// a single batch; nothing is sent when no plate has a task ready.
        /// </summary>
        private void TryFeedOperatorWithNextTasks()
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();

            var nextTasks = _platesContainer.EnumerateSlotsWithPlates()
                .Select(plateSequencer => plateSequencer.TryDequeueNextTask())
                .Where(task => task != null)
                .ToList();

            if (nextTasks.Count > 0)
                _operator.AppendTasks(nextTasks);
        }

        /// <summary>
        /// Lock-taking barcode lookup used by the validation and event-handling helpers.
        /// </summary>
        private PlateSequencer.PlateSequencer FindPlate(string barcode)
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            return _platesContainer.FindPlateByBarcode(barcode);
        }

        /// <summary>
        /// Converts a drawer ID and slot into a flat container index by adding the slot counts of
        /// all lower-numbered drawers. For example, drawers of 4 and 6 slots: drawer 1, slot 2
        /// gives 4 + 2 = 6.
        /// </summary>
        private int GetPlateIndex(int drawerID, int drawerSlot)
        {
            // get drawer
            var plateIndex = 0;
            for (var curDrawerId = 0; curDrawerId < drawerID; curDrawerId++)
            {
                var curDrawerState = _drawerStates[curDrawerId];
                plateIndex += curDrawerState.SlotCount;
            }

            plateIndex += drawerSlot;
            return plateIndex;
        }

        /// <summary>
        /// Registers a plate whose scan failed: it gets the given barcode (possibly null), no
        /// microplate reference and the scan's error code. It replaces whatever plate held the
        /// slot, and is returned so the caller raises the added event.
        /// </summary>
        private PlateSequencer.PlateSequencer HandleFailedScanBarcode(
            string barcode, ServiceResponseCode errorCode, int plateIndex, PlatePositionAtDrawer platePosition)
        {
            // Built before the old occupant is removed, so the slot is never left empty between
            // the two steps.
            var currentPlate = CreatePlateAndSubscribe(barcode, null, errorCode, platePosition);
            if (_platesContainer.IsPlatePresent(plateIndex))
            {
                var old = _platesContainer.GetPlate(plateIndex);
                NotifyPlateRemovedAndUnsubscribe(old);
                _platesContainer.RemovePlate(plateIndex);
            }

            _platesContainer.SetPlate(plateIndex, currentPlate);
            return currentPlate;
        }

        /// <summary>
        /// After a successful drawer open, drops each plate whose slot no longer has a barcode
        /// according to the operator. Other drawer task types and states are ignored.
        /// </summary>
        private void HandleDrawerTaskStateChange(DrawerTask task)
        {
            if (task.State is not (TaskState.Success or TaskState.Completed) || task.Type != DrawerTaskType.Open)
            {
                return;
            }

            var drawer = _drawerStates[task.DrawerID];
            for (var i = 0; i < drawer.SlotCount; i++)
            {
                var plateIndex = GetPlateIndex(task.DrawerID, i);
                if (_operator.GetPlateBarcode(task.DrawerID, i) == null && _platesContainer.IsPlatePresent(plateIndex))
                {
                    var nextTask = _platesContainer.GetPlate(plateIndex);
                    _platesContainer.RemovePlate(plateIndex);
                    NotifyPlateRemovedAndUnsubscribe(nextTask);
                }
            }
        }

        /// <summary>
        /// Reconciles one drawer's slots with a finished or failed scan. Depending on the slot it
        /// keeps, reloads, replaces, moves, adds or drops a plate. Removals of completed plates
        /// from empty slots are held back until every slot has been handled.
        /// </summary>
        private void HandleScanBarcodeTaskStateChange(ScanBarcodeTask task)
        {
            if (task.State is not (TaskState.Success or TaskState.Completed or TaskState.Failed))
            {
                return;
            }

            _logger.LogDebug(JsonConvert.SerializeObject(task));

            var drawer = _drawerStates[task.DrawerID];
            var platesRemoved = new List<PlateSequencer.PlateSequencer>();

            for (var slot = 0; slot < drawer.SlotCount; slot++)
            {
                // A slot with no scan result is either empty or could not be read; task.ErrorCode
                // tells the two apart below.
                var result = task.Result.Find(x => x.DrawerSlot == slot);
                var plateBarcodeAfterScanned = result?.Barcode;
                var plateIndex = GetPlateIndex(task.DrawerID, slot);
                var currentPlate = _platesContainer.GetPlate(plateIndex);
                var platePosition = new PlatePositionAtDrawer(drawer, slot);

                PlateSequencer.PlateSequencer plateUpdated = null;
                if (result == null)
                {
                    if (task.ErrorCode != ServiceResponseCode.Success)
                    {
                        // On a failed scan, presence data decides whether to register an
                        // unreadable plate; empty slots are left as they are.
                        var platePresent = task.PlatesPresence[slot];
                        if (platePresent)
                        {
                            plateUpdated = HandleFailedScanBarcode(null, task.ErrorCode, plateIndex,
                                platePosition);
                        }
                    }
                    else
                    {
                        // Add to list of plate marked to be removed.
                        // Parse the whole plate sequence (for each slot) first before actually removing the
                        // removed plates. This is because a plate may be removed from it's initial position.
                        if (currentPlate != null && currentPlate.IsCompleted())
                        {
                            platesRemoved.Add(currentPlate);
                            // Skips the added-event step; the plate is only notified after the
                            // loop.
                            continue;
                        }
                    }
                }
                else if (result.ErrorCode == ServiceResponseCode.Success)
                {
                    //find existing plate
                    var plate = FindPlate(plateBarcodeAfterScanned);
                    //notify new barcode
                    if (plate != null && plate != currentPlate)
                    {
                        _logger.LogInfo(
                            $"Barcode ({plateBarcodeAfterScanned}) already registered in other slot ({plate.InitialPosition}) " +
                            $"than its currently in (drawer:{task.DrawerID},slot:{slot}), re-notify plate.");
                        if (currentPlate != null)
                        {
                            //remove current plate (because wrong position
                            _platesContainer.RemovePlate(plateIndex);
                            NotifyPlateRemovedAndUnsubscribe(currentPlate, true);
                            // if removed plate is currentPlate then we don't need to add it to the list of removedPlates
                        }
                        //remove existing plate
                        var plateIdx = GetPlateIndex(plate.InitialPosition.Module.ID, plate.InitialPosition.DrawerSlot);
                        _platesContainer.RemovePlate(plateIdx);
                        NotifyPlateRemovedAndUnsubscribe(plate, true);
                        // Prevents a second removal notice at the end for a plate already handled
                        // as moved.
                        platesRemoved.Remove(plate);
                    }
                    //notify plate barcode updated
                    else if (currentPlate != null && !plateBarcodeAfterScanned.Equals(currentPlate.PlateInfo.Barcode))
                    {
                        _logger.LogDebug(
                            $"New plate detected at {platePosition}, remove old plate ({currentPlate.PlateInfo.Barcode}).");
                        _platesContainer.RemovePlate(plateIndex);
                        // If the old plate's barcode shows up elsewhere in this scan, its removal
                        // is reported as a position change only.
                        var platePresent = task.Result.Any(x => x.Barcode == currentPlate.PlateInfo.Barcode);
                        NotifyPlateRemovedAndUnsubscribe(currentPlate, platePresent);
                    }
                    //notify plate barcode updated if same barcode
                    else if (currentPlate != null
                             && plateBarcodeAfterScanned.Equals(currentPlate.PlateInfo.Barcode)
                             && currentPlate.ExecutionState is PlateState.Aborted or PlateState.Idle
                                 or PlateState.Completed or PlateState.Failed or PlateState.BadPlate)
                    {
                        _logger.LogDebug(
                            $"Plate is idle and has same barcode as before at {platePosition}, reload plate info and revalidate plate task.");
                        currentPlate.ErrorStatus = ServiceResponseCode.Success;

                        //if the plate unsubscribed, create again
                        if (currentPlate != null && currentPlate.IsUnsubscribed)
                        {
                            _logger.LogWarn("Plate has been unsubscribed. Resubscribing it.");

                            var microPlateReference =
                                _microplateReferenceRepository.GetFirstOrNull(plateBarcodeAfterScanned);
                            currentPlate = CreatePlateAndSubscribe(plateBarcodeAfterScanned, microPlateReference, ServiceResponseCode.Success, platePosition);
                            _platesContainer.SetPlate(plateIndex, currentPlate);
                        }

                        TryUpdateMicroplateReference(plateBarcodeAfterScanned);
                        ValidatePlateDefinitionAndExpiry(plateBarcodeAfterScanned);
                        currentPlate.ChangePlateState(PlateState.Idle, false);
                        ReloadPlateInfo?.Invoke(this, currentPlate);

                        // is scanned and app asked to remove it from instrument ?
                        if (currentPlate.ErrorStatus == ServiceResponseCode.PlateAlreadyRemovedFromInstrument)
                        {
                            _logger.LogDebug(
                                $"Plate {plateBarcodeAfterScanned} at {platePosition} is already removed from instrument");
                            _platesContainer.RemovePlate(plateIndex);
                            NotifyPlateRemovedAndUnsubscribe(currentPlate);
                        }
                        else if (currentPlate.ErrorStatus == ServiceResponseCode.CloudServiceIsNotConnected)
                        {
                            _logger.LogWarn($"Cannot update plate {currentPlate.PlateInfo.Barcode} because there is problem with connection.");
                        }
                    }
                    else if (
                        currentPlate != null 
                        && plateBarcodeAfterScanned.Equals(currentPlate.PlateInfo.Barcode)
                        && currentPlate.ErrorStatus == ServiceResponseCode.PlateExpired
                    )
                    {
                        ReloadPlateInfo?.Invoke(this, currentPlate);
                    }

                    //add plate if not existing
                    if (!_platesContainer.IsPlatePresent(plateIndex))
                    {
                        _logger.LogInfo($"Create new plate at {platePosition}, {plateBarcodeAfterScanned}.");
                        var microPlateReference =
                            _microplateReferenceRepository.GetFirstOrNull(plateBarcodeAfterScanned);
                        plateUpdated = CreatePlateAndSubscribe(plateBarcodeAfterScanned, microPlateReference,
                            ServiceResponseCode.Success, platePosition);
                        _platesContainer.SetPlate(plateIndex, plateUpdated);

                        // Sets the new plate's error status from definition and expiry; the plate
                        // is still announced as added whatever that status is.
                        ValidatePlateDefinitionAndExpiry(plateBarcodeAfterScanned);
                    }
                }
                else
                {
                    plateUpdated = HandleFailedScanBarcode(
                        plateBarcodeAfterScanned, result.ErrorCode, plateIndex, platePosition);
                }

                // Only plates created in this pass are announced; reloaded or untouched plates are
                // not.
                if (plateUpdated != null)
                {
                    // Calibration plates get their own event instead of PlateAdded.
                    if (IsCalibrationPlate(plateUpdated))
                    {
                        _logger.LogDebug(
                            $"Calibration plate detected at {plateUpdated.InitialPosition} ({plateUpdated.PlateInfo.MicroplateReference.PlateType}).");
                        CalibrationPlateAdded?.Invoke(this, plateUpdated);
                    }
                    else
                    {
                        _logger.LogInfo($"Notify about new plate: {plateUpdated?.PlateInfo?.Barcode}.");
                        PlateAdded?.Invoke(this, plateUpdated);
                    }
                }
            }

            // Plates deferred earlier are notified here; those re-found as moved were taken out of
            // this list above.
            foreach (var plateSequencer in platesRemoved)
            {
                NotifyPlateRemovedAndUnsubscribe(plateSequencer);
            }
        }

        /// <summary>
        /// Forwards a plate-bound task's state to the plate that owns it. Progressive tasks also
        /// publish a run-step message. Once the task settles, waits or is skipped, the operator is
        /// fed again, even if no plate matched.
        /// </summary>
        private void HandleTaskWithPlateStateChange(TaskWithPlateBase task)
        {
            var plateSequencer = FindPlate(task.PlateInfo.Barcode);
            if (plateSequencer != null)
            {
                plateSequencer.NotifyTaskStateChanged(task);
                if (task is ProgressiveTaskBase t)
                {
                    var runStepStateChangedData = new RunStepStateChangedData(plateSequencer, plateSequencer.GetRunStep(t));
                    // The publish is waited on synchronously while the modules lock is held, so
                    // message handlers run before the next task is fed.
                    _messageBus.PublishAsync(new RunStepStateChangedMessage<RunStepStateChangedData>(runStepStateChangedData)).GetAwaiter().GetResult();
                }
            }

            if (task.State is TaskState.Failed
                or TaskState.Aborted
                or TaskState.Success
                or TaskState.Completed
                or TaskState.BadPlate
                or TaskState.Waiting
                or TaskState.Skipped)
            {
                TryFeedOperatorWithNextTasks();
            }
        }

        /// <summary>
        /// A null plate or a plate without a microplate reference passes null as the type to check.
        /// </summary>
        private bool IsCalibrationPlate(PlateSequencer.PlateSequencer plateSequencer)
        {
            return _calibrationPlateTypes.ContainsValue(plateSequencer?.PlateInfo.MicroplateReference?.PlateType);
        }

        /// <summary>
        /// Announces a plate's removal and detaches from it, but leaves the container slot alone;
        /// callers remove it themselves or, for deferred plates, leave it in place.
        /// </summary>
        private void NotifyPlateRemovedAndUnsubscribe(PlateSequencer.PlateSequencer plateSequencer, bool platePositionChangedOnly = false)
        {
            _logger.LogDebug($"Plate {plateSequencer.PlateInfo.Barcode} was removed from instrument. Position change only: {platePositionChangedOnly}.");
            // Detached first, so the priority change and abort below no longer reach
            // PlateSequencer_PlateStateChanged for this plate.
            plateSequencer.PlateStateChanged -= PlateSequencer_PlateStateChanged;

            //decrease priority if plate  is already running
            if (plateSequencer.IsRunning())
            {
                DecreasePlatePriority(plateSequencer);
                RunningPlateRemovedFromDrawer?.Invoke(this, plateSequencer);
            }
            
            PlateRemoved?.Invoke(this, new PlateRemovedEventArgs(plateSequencer, platePositionChangedOnly));

            var barcode = plateSequencer.PlateInfo.Barcode;
            // Plates registered from an unreadable scan may have no barcode, so there is nothing
            // to abort on the operator for them.
            if (string.IsNullOrEmpty(barcode))
            {
                return;
            }

            // Started without being awaited, so the operator may still be aborting when this
            // returns.
            _operator.AbortPlateAsync(plateSequencer.PlateInfo.Barcode);
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Entry point for every operator task-state change; each is handled in full under the
        /// modules lock, and task types other than the three below are ignored.
        /// </summary>
        private void Operator_TaskStateChanged(object sender, TaskStateChangedEventArgs args)
        {
            _logger.LogDebug($"{args.Task}");
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"{args.Task},entering lock");

                switch (args.Task)
                {
                    case DrawerTask drawerTask:
                        HandleDrawerTaskStateChange(drawerTask);
                        break;
                    case ScanBarcodeTask scanBarcodeTask:
                        HandleScanBarcodeTaskStateChange(scanBarcodeTask);
                        break;
                    case TaskWithPlateBase taskWithPlateBase:
                        HandleTaskWithPlateStateChange(taskWithPlateBase);
                        break;
                }
            }
            
            _logger.LogDebug($"{args.Task},exiting lock");
        }

        /// <summary>
        /// Pushes a plate behind following running plates once it completes or returns to Idle,
        /// then forwards the event.
        /// </summary>
        private void PlateSequencer_PlateStateChanged(object sender, PlateStateChangedEventArgs e)
        {
            using (_hardwareInfo.ModulesLock.Lock())
            {
                if (e.Plate.ExecutionState.IsCompleted() || e.Plate.ExecutionState is PlateState.Idle)
                {
                    DecreasePlatePriority(e.Plate);
                }
            }
            
            //send to UI
            PlateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Exchanges the two plates' priority numbers and logs them before and after.
        /// </summary>
        private void SwapPriority(IPlate p1, IPlate p2)
        {
            _logger.LogInfo(
                $"Old: {p1.PlateInfo.Barcode} => {p1.PlateInfo.Priority}, {p2.PlateInfo.Barcode} => {p2.PlateInfo.Priority}");

            var priorityP1 = p1.PlateInfo.Priority;
            var priorityP2 = p2.PlateInfo.Priority;

            p1.ModifyPriority(priorityP2);
            p2.ModifyPriority(priorityP1);

            _logger.LogInfo(
                $"New: {p1.PlateInfo.Barcode} => {p1.PlateInfo.Priority}, {p2.PlateInfo.Barcode} => {p2.PlateInfo.Priority}");
        }

        #endregion

        #region Validation related methods

        /// <summary>
        /// Brings a plate's microplate reference up to date with the repository. A null barcode, a
        /// barcode with no reference, or a plate that refuses the update leaves it unchanged.
        /// </summary>
        private void TryUpdateMicroplateReference(string barcode)
        {
            if (barcode is null)
            {
                return;
            }

            var microplateRef = _microplateReferenceRepository.GetFirstOrNull(barcode);
            var plateSequencer = FindPlate(barcode);

            if (microplateRef is null || !plateSequencer.IsValidToUpdateMicroPlate())
            {
                return;
            }

            // Both branches set the repository's reference: either the plate had none or it holds
            // a different instance.
            if (plateSequencer.PlateInfo.MicroplateReference is null)
            {
                plateSequencer.SetMicroplateReference(microplateRef);
            }
            else if (plateSequencer.PlateInfo.MicroplateReference != microplateRef)
            {
                plateSequencer.SetMicroplateReference(microplateRef);
            }
        }

        /// <summary>
        /// Writes a definition or expiry error into the plate's ErrorStatus and returns that
        /// status. Multiple definitions take precedence over a missing one, and expiry is checked
        /// only when exactly one definition exists. If no rule applies, the plate's earlier status
        /// is returned unchanged.
        /// </summary>
        private ServiceResponseCode ValidatePlateDefinitionAndExpiry(string barcode)
        {
            var microplateRef = _microplateReferenceRepository.GetFirstOrNull(barcode);
            var plateSequencer = FindPlate(barcode);

            if (_microplateReferenceRepository.HasMultiplePlateDefinition(barcode))
            {
                plateSequencer.ErrorStatus = ServiceResponseCode.MultiplePlateDefinition;
            }
            else if (microplateRef is null)
            {
                plateSequencer.ErrorStatus = ServiceResponseCode.PlateDefinitionNotFound;
            }
            else
            {
                // A missing expiry date only logs a warning; the status is not changed.
                if (plateSequencer.Metadata.ExpiryDate is null)
                {
                    _logger.LogWarn($"Plate {plateSequencer.PlateInfo.Barcode} does not have expiration data");
                }
                else if (plateSequencer.Metadata.ExpiryDate < DateTime.Now &&
                         !IsCalibrationPlate(plateSequencer))
                {
                    plateSequencer.ErrorStatus = ServiceResponseCode.PlateBarcodeExpired;
                    _logger.LogWarn(
                        $"Plate {plateSequencer.PlateInfo.Barcode} has expired at {plateSequencer.Metadata.ExpiryDate:yyyy-MM-dd}");
                }
            }

            return plateSequencer.ErrorStatus;
        }

        #endregion

        /// <summary>
        /// Aborts a plate only if its state allows it. It sets the given priority, asks the
        /// operator to abort, records the cancellation in the audit trail, and feeds the operator
        /// so the remaining plates continue.
        /// </summary>
        private void AbortPlateSequencer(PlateSequencer.PlateSequencer plateSequencer, int newPriority)
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            if (!plateSequencer.ExecutionState.CanAbort())
            {
                return;
            }

            plateSequencer.AbortPlate(newPriority);
            _operator.AbortPlateAsync(plateSequencer.PlateInfo.Barcode);
            _auditTrailService.AuditExperimentCanceled(plateSequencer.PlateInfo.Uuid, DateTimeOffset.UtcNow);

            TryFeedOperatorWithNextTasks();
        }

        /// <summary>
        /// Swaps a running plate's priority with the nearest running plate in the given direction
        /// (-1 toward smaller numbers, +1 toward larger). Non-running plates in between are
        /// skipped.
        /// </summary>
        private ServiceResponseCode ModifyPriority(string plateBarcode, int direction)
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();

            var foundPlateSequencer = _platesContainer.FindPlateByBarcode(plateBarcode);

            // Only running plates can be reordered.
            if (foundPlateSequencer.ExecutionState != PlateState.Running)
            {
                return ServiceResponseCode.PlateIsNotRunning;
            }

            var directionAbs = direction;
            PlateSequencer.PlateSequencer plateSequencerToSwapWith;

            // Checks offsets 1, 2, ... up to SlotCount - 1 steps away. For example, a plate at 3
            // with direction -1 and 10 slots looks at 2, 1, 0 and on down to -6, taking the first
            // running plate it finds.
            do
            {
                var p2Priority = foundPlateSequencer.PlateInfo.Priority + directionAbs;
                plateSequencerToSwapWith = _platesContainer.EnumerateSlotsWithPlates().FirstOrDefault(x =>
                    x.PlateInfo.Priority == p2Priority &&
                    x.ExecutionState == PlateState.Running);

                directionAbs += direction;
            } while (plateSequencerToSwapWith == null && Math.Abs(directionAbs) < _platesContainer.SlotCount);

            // No running plate at any checked priority in that direction.
            if (plateSequencerToSwapWith == null)
            {
                return ServiceResponseCode.NoPlatesPresentForPriorityChange;
            }

            SwapPriority(foundPlateSequencer, plateSequencerToSwapWith);
            RaisePlatePriorityChanged();

            return ServiceResponseCode.Success;
        }

        /// <summary>
        /// Publishes the drawer, slot and priority of every occupied slot in the container's
        /// enumeration order; no sort is applied here.
        /// </summary>
        private void RaisePlatePriorityChanged()
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            var sortedPlates = _platesContainer.EnumerateSlotsWithPlates()
                .Select(x => new PlatePriorityChangedArg()
                {
                    DrawerId = x.InitialPosition.Module.ID,
                    SlotId = x.InitialPosition.DrawerSlot,
                    NewPriority = x.PlateInfo.Priority,
                });
            this.PlatePriorityChanged?.Invoke(this, new PlatePriorityChangedEventArgs(sortedPlates));
        }
    }
}
