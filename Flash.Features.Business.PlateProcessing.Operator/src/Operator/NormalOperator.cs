/*
 * Schedules plate-processing work for the instrument on one background worker thread. Work enters
 * queues held in a TasksContainer in three ways: from AppendTasks, from barcode scans queued after
 * a drawer retracts, and from the initial scan at startup; each of these wakes the worker through
 * an AutoResetEvent. On each wake the worker takes the hardware modules lock and goes through the
 * queues in a fixed order, asking CommandEvaluator or its own factories to build a command and
 * starting at most one command per queue. Commands report back through NotifyTaskStateChange,
 * which updates queues and barcode tracking and wakes the worker again when a task completes.
 * StartWorker must be called once before any queued work runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ScanBarcodeCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Drawer.Interfaces;
using Flash.Module.Hand;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Utils.Misc;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator
{
    /// <summary>
    /// Acts as the scheduler and also as the notifier object: it passes itself to CommandEvaluator
    /// and to every ScanBarcodeCommand it creates.
    /// </summary>
    public class NormalOperator : INormalOperator, ICommandNotifier, INormalOperatorInitializer, ITriggerNotifier
    {
        /// <summary>
        /// Raised at the end of each successful drawer retract, with the offending slots, or with
        /// null when no booked plate sits in the drawer.
        /// </summary>
        public event EventHandler<EjectRetractResponseWithSlot> InvalidDrawerPlatePresence;
        /// <summary>
        /// Raised from notifications, user aborts and failures found while building commands, so
        /// subscribers see every task transition this class makes.
        /// </summary>
        public event EventHandler<TaskStateChangedEventArgs> TaskStateChanged;

        private readonly ICSWLogger _logger;
        private readonly ICacheService _cacheService;
        private readonly ICommandsContainer _commandsContainer;
        private readonly IBarcodesTracker _barcodesTracker;
        /// <summary>
        /// Builds PCR and move commands from tasks and knows where each plate currently is. It is
        /// created once in the constructor.
        /// </summary>
        private readonly CommandEvaluator _commandEvaluator;
        /// <summary>
        /// Stays null until StartWorker runs; the null check there rejects a second start.
        /// </summary>
        private Thread _operatorWorkerThread;

        private readonly IHardwareInfo _hardwareInfo;
        private readonly IDrawerModule[] _drawerModules;

        private readonly TasksContainer _tasksContainer = new TasksContainer();
        /// <summary>
        /// Auto-reset, so several Set calls made before the worker waits again collapse into one
        /// iteration. Nothing is lost this way, because each iteration re-examines every queue.
        /// </summary>
        private readonly AutoResetEvent _areNextIteration = new AutoResetEvent(false);

        /// <summary>
        /// Counts drawers whose slot status was filled in from a completed scan. Each completed
        /// scan adds one until the count equals the number of drawer modules.
        /// QueueScanAllBarcodesOnInitialization sets it to 0 or 2 for each drawer it visits, so the
        /// value left by the last drawer wins.
        /// </summary>
        private int _numberOfInitializedDrawers;

        public NormalOperator(IHardwareInfo hardwareInfo, ITcCompatibilityChecker tcCompatibilityChecker, IBarcodesTracker barcodesTracker,
            ICommandsContainer commandsContainer, IAuditTrailService auditTrailService, ICSWLogger logger, ICacheService cacheService,
            ISystemInformationProvider systemInformationProvider, IPngMetadataHelper pngFileService, IMessageBus messageBus, ICameraAutoFocusService autoFocusService,
            IImagingHandPositionService imagingHandPositionService, IImagingChannelsProvider imagingChannelsProvider)
        {
            logger.LogInfo($"Creating new instance of the {nameof(NormalOperator)}.");

            _logger = logger;
            _cacheService = cacheService;

            _hardwareInfo = hardwareInfo;
            _drawerModules = hardwareInfo.DrawerModules;
            _handModule = hardwareInfo.HandModule;
            _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;
            _barcodesTracker = barcodesTracker;

            _commandsContainer = commandsContainer;

            // The evaluator receives this operator and the shared services, so commands it creates
            // can report back here.
            _commandEvaluator = new(_hardwareInfo, _commandsContainer, barcodesTracker, tcCompatibilityChecker, this, "Storage", _logger,
                cacheService, systemInformationProvider, pngFileService, auditTrailService, messageBus,
                autoFocusService, imagingHandPositionService, imagingChannelsProvider);
        }

        /// <summary>
        /// Overwritten on every successful retract; null means the last retract found no conflict.
        /// </summary>
        public EjectRetractResponseWithSlot InvalidPlatePosition { get; private set; }
        
        /// <summary>
        /// Aborts in two phases. Under the lock, it drops the plate's queued tasks and asks the
        /// container to abort its command. On the thread pool, once the abort has finished, it
        /// interrupts any ongoing imaging and frees the module that the interrupted imaging plate
        /// occupies. The method returns right after the first phase.
        /// </summary>
        public void AbortPlateAsync(string barcode)
        {
            Task<INormalProtocolCommand> abortingTask;
            using (_hardwareInfo.ModulesLock.Lock())
            {
                ClearTaskFromQueue(barcode);
                abortingTask = _commandsContainer.AbortCommandAsync(barcode);
            }

            Task.Run(() =>
            {
                // This blocking wait runs outside the modules lock, so other users of the lock are
                // not held up while the abort completes.
                abortingTask.Wait();

                Task<Commands.Concrete.Normal.ImagingCommand.ImagingCommand> retriveTask = null;
                using (_hardwareInfo.ModulesLock.Lock())
                {
                    PlatePosition plateLocation = GetCurrentPlatePosition(barcode);
                    // Imaging is interrupted only when the aborted plate's position is unknown or
                    // the plate is not in a PCR module.
                    if (plateLocation == null || plateLocation.Module.ModuleType != ModuleType.PCR)
                        retriveTask = _commandsContainer.InterruptAnyOngoingImagingCommand();
                }

                // Result blocks outside the lock, and is skipped when no interrupt was requested.
                Commands.Concrete.Normal.ImagingCommand.ImagingCommand abortingImage = retriveTask?.Result;

                // The interrupted plate's module is then offered to another waiting plate, or its
                // plate is sent back to a drawer.
                if (abortingImage != null)
                    using (_hardwareInfo.ModulesLock.Lock())
                        TryExecuteReturnPlateToFreeModule(abortingImage.CurrentPlatePosition.Module);
            });
        }

        /// <summary>
        /// Every task is queued under one lock hold, and the worker is woken once after all of them
        /// are added.
        /// </summary>
        public void AppendTasks(IEnumerable<TaskWithPlateBase> tasks)
        {
            _logger.LogDebug($"{nameof(AppendTasks)}");
            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"{nameof(AppendTasks)},entering lock");
                foreach (TaskWithPlateBase task in tasks)
                {
                    _tasksContainer.EnqueueTaskWithPlate(task);
                    _logger.LogInfo($"Added {task.GetType().Name} as planned by TaskSequencer. " + _tasksContainer);
                }
            }
            _logger.LogDebug($"{nameof(AppendTasks)},exiting lock");

            _areNextIteration.Set();
        }
        
        public string GetPlateBarcode(int drawerId, int drawerSlot) => _barcodesTracker.GetPlateBarcodeAt(drawerId, drawerSlot);

        /// <summary>
        /// Entry point for commands reporting progress. The type-specific handling runs under the
        /// modules lock; the event and the wake-up happen after the lock is released.
        /// </summary>
        public void NotifyTaskStateChange(TaskBase task)
        {
            _logger.LogDebug($"{task}");

            using (_hardwareInfo.ModulesLock.Lock())
            {
                _logger.LogDebug($"Entering lock,{task}");
                switch (task)
                {
                    case DrawerTask drawerTask:
                        NotifyDrawerTaskStateChange(drawerTask);
                        break;
                    case ScanBarcodeTask scanBarcodeTask:
                        NotifyScanBarcodeTaskStateChange(scanBarcodeTask);
                        break;
                    case ImagingTask imagingTask:
                        // The worker removes a task from its queue when it starts the task's
                        // command, so an imaging task reported as in process is added back here
                        // for later iterations to schedule again.
                        if (imagingTask.State == TaskState.InProcess)
                            _tasksContainer.ImagingTasks.Add(imagingTask);
                        break;
                }
            }

            _logger.LogDebug($"Exiting lock,{task}");

            // Raised outside the lock, so handlers do not run while the modules lock is held.
            TaskStateChanged?.Invoke(this, new TaskStateChangedEventArgs(task));

            // Only states that count as completed wake the worker, because only then can a module
            // or the hand become available.
            if (task.State.IsCompleted())
                _areNextIteration.Set();
        }

        public void TriggerProcessNextTask() => _areNextIteration.Set();

        /// <summary>
        /// When every slot of a drawer reads empty, a scan of all slots is requested as a
        /// drawer-state check. Otherwise only slots that report a plate are scanned. Example: a
        /// drawer with four empty slots yields [true,true,true,true], so all four barcodes are
        /// reset and scanned.
        /// </summary>
        public void QueueScanAllBarcodesOnInitialization()
        {
            foreach (IDrawerModule drawerModule in _hardwareInfo.DrawerModules)
            {
                int drawerId = drawerModule.ID;
                // if all drawer slots are empty (initial conditions), we don't need scan, and set barcode in slot to empty
                if (drawerModule.Slots.All(x => !x.IsPlatePresentInSlot))
                {
                    _numberOfInitializedDrawers = 0;
                    QueueScanBarcodeIfNeeded(drawerId, drawerModule.Slots.Select(x => true).ToArray(), true);
                }
                else
                {
                    _numberOfInitializedDrawers = 2;
                    QueueScanBarcodeIfNeeded(drawerId, GetPlatesPresence(drawerId));
                }
            }
        }

        /// <summary>
        /// Set is called after the thread starts, so the first iteration picks up anything queued
        /// before the worker existed.
        /// </summary>
        public void StartWorker()
        {
            if (_operatorWorkerThread != null)
                throw new InvalidOperationException("Operator already started.");

            _operatorWorkerThread = ThreadHelper.CreateBgThread(WorkerLoop, "Operator");
            _operatorWorkerThread.Start();
            _areNextIteration.Set();
        }

        #region ctor

        private readonly IHandModule _handModule;
        private readonly IBarcodeScannerModule _barcodeScannerModule;

        #endregion

        #region Abort methods

        /// <summary>
        /// Only the three progressive queues are cleared; pending scan and return tasks for the
        /// plate stay queued.
        /// </summary>
        private void ClearTaskFromQueue(string barcode)
        {
            ClearTaskFromQueue(_tasksContainer.PrimeAndRollTasks, barcode);
            ClearTaskFromQueue(_tasksContainer.ThermoCyclerTasks, barcode);
            ClearTaskFromQueue(_tasksContainer.ImagingTasks, barcode);
        }

        /// <summary>
        /// Find removes only the first task for the barcode in each queue. A task that was not in
        /// process is dropped without raising an event or changing its state.
        /// </summary>
        private void ClearTaskFromQueue<T>(List<T> queue, string barcode) where T : ProgressiveTaskBase
        {
            T task = queue.Find(e => e.PlateInfo.Barcode.Equals(barcode));
            if (task != null)
            {
                queue.Remove(task);
                if (task.State == TaskState.InProcess)
                {
                    task.State = TaskState.Aborted;
                    task.ErrorCode = ServiceResponseCode.PlateAbortedByUser;
                    TaskStateChanged?.Invoke(this, new TaskStateChangedEventArgs(task));
                }
            }
        }

        #endregion

        #region TaskState changes 

        /// <summary>
        /// Takes the modules lock around the evaluator lookup of the plate's current position.
        /// </summary>
        private PlatePosition GetCurrentPlatePosition(string barcode)
        {
            using (_hardwareInfo.ModulesLock.Lock())
                return _commandEvaluator.GetCurrentPlatePosition(barcode);
        }

        /// <summary>
        /// Runs under the modules lock. When a retract fails because of a high plate, the first
        /// in-process imaging task is cancelled so it is not retried. After a completed retract,
        /// presence is read again: booked plates found in slots raise an invalid-position event,
        /// and otherwise the changed slots are queued for scanning.
        /// </summary>
        private void NotifyDrawerTaskStateChange(DrawerTask task)
        {
            bool drawerRetracted = task != null
                && task.Type == DrawerTaskType.Retract && task.State == TaskState.Completed;

            // DRAWER FREEZES IN OPENED POSITION
            if (task != null && task.ErrorCode == ServiceResponseCode.DrawerCouldNotBeRetractedDueToHighPlateOnTop)
            {
                // stop retake of image
                ImagingTask stuckImagingTask = _tasksContainer.ImagingTasks
                    .FirstOrDefault(x => x.State == TaskState.InProcess);
                if (stuckImagingTask != null)
                {
                    stuckImagingTask.State = TaskState.Cancelled;
                    stuckImagingTask.ErrorCode = ServiceResponseCode.PlateAbortedByUser;
                    // This re-enters NotifyTaskStateChange. The imaging branch there ignores the
                    // task because it is no longer in process, so the call mainly raises
                    // TaskStateChanged and wakes the worker if Cancelled counts as completed.
                    NotifyTaskStateChange(stuckImagingTask);
                    _tasksContainer.ImagingTasks.Remove(stuckImagingTask);
                }
            }

            // Failed retracts and other drawer task types stop here, after the imaging check
            // above.
            if (!drawerRetracted)
                return;

            EjectRetractResponseWithSlot invalidPositionEvent = null;
            bool[] platesPresence = GetPlatesPresence(task.DrawerID);
            if (IsPlatePositionValid(task.DrawerID, out List<int> occupiedSlots, platesPresence))
            {
                QueueScanBarcodeIfNeeded(task.DrawerID, platesPresence);
            }
            else
            {
                invalidPositionEvent = new EjectRetractResponseWithSlot(occupiedSlots
                    , _drawerModules[task.DrawerID].Name, task.DrawerID, ServiceResponseCode.AuditTrailPlateMovementFailedToStart, null);
            }

            // Overwritten on every completed retract, so a valid retract clears a previous
            // conflict.
            InvalidPlatePosition = invalidPositionEvent;

            //EventBus subscription is unknown, use redbus
            if (invalidPositionEvent != null)
                RedbusMessageBus.Instance.EventBus.Publish(new Redbus.Events.PayloadEvent<EjectRetractCompletedResponse>(invalidPositionEvent));

            // Raised with a null argument too, which signals a retract without conflict.
            InvalidDrawerPlatePresence?.Invoke(this, invalidPositionEvent);
        }

        /// <summary>
        /// A slot is a conflict when a plate is present and the barcode tracked for that slot is
        /// held by a PCR command. Example: slot 2 shows a plate and its barcode has a PCR command,
        /// so occupiedSlots is [2] and the result is false. platesPresence must have at least
        /// SlotCount entries.
        /// </summary>
        private bool IsPlatePositionValid(int drawerID, out List<int> occupiedSlots, bool[] platesPresence)
        {
            occupiedSlots = new List<int>();
            IDrawerModule drawer = _drawerModules[drawerID];
            for (int i = 0; i < drawer.SlotCount; i++)
            {
                bool plateIsPresent = platesPresence[i];
                string barcode = _barcodesTracker.GetPlateBarcodeAt(drawerID, i);

                // a drawer slot can never have a plate in it that is also booked for a command
                bool slotIsBooked = _commandsContainer.ContainsPcrCommand(barcode);
                if (plateIsPresent && slotIsBooked)
                {
                    _logger.LogWarn($"Shall not put plate on drawer {drawerID} slot {i} because it is booked for plate {barcode}");
                    occupiedSlots.Add(i);
                }
            }

            return occupiedSlots.Count == 0;
        }

        /// <summary>
        /// Completed scans store every barcode that scanned OK. Until every drawer has been
        /// counted, each completed scan also marks slots as present. The UI is notified for every
        /// state.
        /// </summary>
        private void NotifyScanBarcodeTaskStateChange(ScanBarcodeTask task)
        {
            if (task.State == TaskState.Completed)
            {
                foreach (ScanBarcodeResult result in task.Result.Where(x => x.ErrorCode == ServiceResponseCode.OK))
                {
                    _barcodesTracker.SetPlateBarcodeAt(task.DrawerID, result.DrawerSlot, result.Barcode);
                }

                if (_numberOfInitializedDrawers != _drawerModules.Length)
                {
                    InitializeDrawerSlotsStatus(task);
                }
            }

            UpdateUiWithBarcodeScanningStatusAsync(task);
        }

        private void InitializeDrawerSlotsStatus(ScanBarcodeTask scanBarcodeTask)
        {
            // Counted before the result check, so a scan with no results still counts as one
            // initialized drawer.
            _numberOfInitializedDrawers++;

            if (scanBarcodeTask.Result == null || scanBarcodeTask.Result.Count == 0)
                return;

            IDrawerModule drawerModule = _drawerModules[scanBarcodeTask.DrawerID];
            foreach (ScanBarcodeResult barcodeScannedInSlot in scanBarcodeTask.Result)
            {
                if (barcodeScannedInSlot.ErrorCode == ServiceResponseCode.OK
                    && !string.IsNullOrEmpty(barcodeScannedInSlot.Barcode))
                {
                    // Slots are only set to present here, never cleared, and only for an OK,
                    // non-empty barcode.
                    drawerModule.Slots[barcodeScannedInSlot.DrawerSlot].IsPlatePresentInSlot = true;
                }
            }

            // Persists the updated slot flags.
            drawerModule.UpdateDrawerPlatesStatusFile();
        }

        private static void UpdateUiWithBarcodeScanningStatusAsync(ScanBarcodeTask task)
        {
            // The flag is false for Started and true for Completed or Cancelled. Any other state
            // throws, and the caller under the lock receives that exception.
            ScanBarcodeOperation operation = task.State switch
            {
                TaskState.Started => new ScanBarcodeOperation(false, task.DrawerID),
                TaskState.Completed or TaskState.Cancelled => new ScanBarcodeOperation(true, task.DrawerID),
                _ => throw new Exception($"unhandled new state {task.State}")
            };
#pragma warning disable CS0618 // Type or member is obsolete
            // The publish is not awaited.
            RedbusMessageBus.Instance.EventBus.PublishAsync(new Redbus.Events.PayloadEvent<ScanBarcodeOperation>(operation));
#pragma warning restore CS0618 // Type or member is obsolete
        }

        #endregion

        #region Normal process

        /// <summary>
        /// Does nothing while the hand or any drawer, not just this one, is faulted. A present slot
        /// gets an empty-string barcode until it is scanned. An absent slot's tracked barcode is
        /// forgotten, and its command removed, unless a PCR command holds it or it is a TC-prefixed
        /// plate in a TC module. Example: presence [false,true] with "A" tracked in slot 0 and no
        /// PCR command gives slot 0 null, slot 1 empty, and one queued scan.
        /// </summary>
        private void QueueScanBarcodeIfNeeded(int drawerId, bool[] platesPresence, bool initialDrawerCheck = false)
        {
            using (_hardwareInfo.ModulesLock.Lock())
            {
                if (_handModule.IsFaulted || _drawerModules.Any(d => d.IsFaulted))
                {
                    return;
                }

                bool removedOnePlateFromDrawer = false;
                int numberOfSlots = _drawerModules[drawerId].SlotCount;
                for (int plateSlot = 0; plateSlot < numberOfSlots; plateSlot++)
                {
                    string barcode = _barcodesTracker.GetPlateBarcodeAt(drawerId, plateSlot);
                    bool isPresent = platesPresence[plateSlot];
                    if (isPresent)
                    {
                        _barcodesTracker.SetPlateBarcodeAt(drawerId, plateSlot, string.Empty);
                        removedOnePlateFromDrawer = true;
                    }
                    else if (barcode != null && !_commandsContainer.ContainsPcrCommand(barcode) && !IsTcCalibrationPlateInTcModule(barcode))
                    {
                        _barcodesTracker.SetPlateBarcodeAt(drawerId, plateSlot, null);
                        _commandsContainer.RemoveCommand(barcode);
                    }
                }

                if (removedOnePlateFromDrawer)
                {
                    _logger.LogInfo($"Removing  {nameof(ScanBarcodeTask)}, because new task will be added.");
                    List<ScanBarcodeTask> scanBarcodeTask = _tasksContainer.ScanBarcodeTasks;
                    // Replacing earlier entries keeps at most one pending scan per drawer,
                    // carrying the latest presence array.
                    scanBarcodeTask.RemoveAll(x => x.DrawerID == drawerId);
                    scanBarcodeTask.Add(new ScanBarcodeTask(drawerId, platesPresence)
                    {
                        IsCheckingDrawerState = initialDrawerCheck
                    });
                    _logger.LogInfo($"Added {nameof(ScanBarcodeTask)}. " + _tasksContainer);
                    _areNextIteration.Set();
                }
            }
        }

        /// <summary>
        /// Only barcodes starting with "TC" are checked against the tracker; every other barcode
        /// returns false.
        /// </summary>
        private bool IsTcCalibrationPlateInTcModule(string barcode)
        {
            if (barcode.StartsWith("TC"))
                return _barcodesTracker.IsPlateInTcModule(barcode);
            return false;
        }

        /// <summary>
        /// Returns one flag per slot, indexed by slot number.
        /// </summary>
        private bool[] GetPlatesPresence(int drawerId)
        {
            int numberOfSlots = _drawerModules[drawerId].SlotCount;
            bool[] platePresence = new bool[numberOfSlots];
            for (int i = 0; i < numberOfSlots; i++)
            {
                bool plateIsPresent = _drawerModules[drawerId].IsPlateExist(i, out ServiceResponseCode responseCode);
                // the drawer has detected a state conflict, assume that the plate is present in the slot, until the user fixed the state
                // the same will happen, if for instance an association should be found for Plate Present sensor
                // and this is incorrectly not associated (or something else goes wrong), then it is reasonable behavior
                // to assume the plate is there and alarm the user, because we cannot be sure
                if (responseCode != ServiceResponseCode.OK)
                {
                    plateIsPresent = true;
                }
                platePresence[i] = plateIsPresent;
                _logger.LogDebug($"Drawer{drawerId}, Plate presence slot {i} = {plateIsPresent}.");
            }

            return platePresence;
        }

        #endregion

        #region Worker thread method

        /// <summary>
        /// Runs forever on a background thread. Each wake makes one pass under the lock in a fixed
        /// order: barcode scans, return moves, prime-and-roll, thermocycling, then imaging. Each
        /// queue starts at most one command per pass.
        /// </summary>
        private void WorkerLoop()
        {
            while (true)
            {
                _areNextIteration.WaitOne();
                _logger.LogDebug($"{nameof(WorkerLoop)}, before lock");
                using (_hardwareInfo.ModulesLock.Lock())
                {
                    _logger.LogDebug($"{nameof(WorkerLoop)}, entered lock");

                    ProcessNextScanBarcodeTasks();
                    ProcessNextReturnPlateTask();
                    ProcessNextTask(_tasksContainer.PrimeAndRollTasks, _commandEvaluator.TryCreatePcrCommand);
                    ProcessNextTask(_tasksContainer.ThermoCyclerTasks, _commandEvaluator.TryCreatePcrCommand);
                    ProcessNextTask(_tasksContainer.ImagingTasks, _commandEvaluator.TryCreatePcrCommand);
                }
                _logger.LogDebug($"{nameof(WorkerLoop)}, exited lock");
            }
        }

        /// <summary>
        /// Needs the hand to be free. The first task whose drawer is Homed and not booked is
        /// removed and started, and the rest wait for a later wake.
        /// </summary>
        private void ProcessNextScanBarcodeTasks()
        {
            if (!_handModule.Free)
                return;

            for (int i = 0; i < _tasksContainer.ScanBarcodeTasks.Count; i++)
            {
                ScanBarcodeTask scanBarcodeTask = _tasksContainer.ScanBarcodeTasks[i];

                bool drawerOpened = _drawerModules[scanBarcodeTask.DrawerID].CurrentState == DrawerModuleState.Homed;
                bool drawerBooked = _drawerModules[scanBarcodeTask.DrawerID].Booked;
                if (drawerOpened && !drawerBooked)
                {
                    _logger.LogInfo($"Removing one {nameof(ScanBarcodeTask)} in order to process it.");
                    _tasksContainer.ScanBarcodeTasks.RemoveAt(i);
                    _logger.LogDebug("Executing async command: ScanBarcodeCommand");
                    Console.WriteLine($"NormalOperator :: Task {scanBarcodeTask.GetType().Name}: {scanBarcodeTask}");
                    new ScanBarcodeCommand(_handModule, _barcodeScannerModule, scanBarcodeTask,
                        _drawerModules[scanBarcodeTask.DrawerID], this, _barcodesTracker, _cacheService, _logger).RunAsync();
                    return;
                }
            }
        }

        /// <summary>
        /// Return tasks use a factory that reports no blocking modules, so for these tasks
        /// ProcessNextTask never tries to free modules.
        /// </summary>
        private void ProcessNextReturnPlateTask() => ProcessNextTask(_tasksContainer.ReturnTasks, TryCreateMovePlate);

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// A factory returns a command, or null together with a response code and any modules that
        /// block the task.
        /// </summary>
        private delegate TCommand CommandFactory<out TCommand, in TTask>(TTask task, out ServiceResponseCode code, out IEnumerable<IModule> modules)
            where TCommand : ICommand
            where TTask : TaskWithPlateBase;

        /// <summary>
        /// Sorts the queue, then tries each task in turn. The first task that yields a command is
        /// registered, removed and started, and the loop ends. A task whose command cannot be built
        /// fails when the hand is faulted, the code is not OK, or the drawer holding its plate is
        /// faulted. Otherwise the blocking modules are offered for freeing.
        /// </summary>
        private void ProcessNextTask<TTask, TCommand>(List<TTask> tasks,
            CommandFactory<TCommand, TTask> commandFactory)
            where TTask : TaskWithPlateBase
            where TCommand : ICommand
        {
            tasks.Sort(CompareTaskPriority);
            List<TTask> failedTasks = new();

            for (int i = 0; i < tasks.Count; i++)
            {
                TTask task = tasks[i];

                ICommand command = commandFactory(task, out ServiceResponseCode code, out IEnumerable<IModule> modules);
                if (command != null)
                {
                    UpdateCommandsContainer(command, task);
                    _logger.LogInfo($"Removing one {task.GetType().Name} in order to execute it.");
                    // Removing at i is safe because the loop breaks right after.
                    tasks.RemoveAt(i);
                    Console.WriteLine($"NormalOperator :: Task {task.GetType().Name}: {task}");
                    command.RunAsync();
                    break;
                }

                // A faulted hand fails every task that could not get a command, whatever its code.
                bool handfaulted = _handModule.IsFaulted;
                PlatePositionAtDrawer plateDrawer = _barcodesTracker
                    .SearchBarcodeInDrawer(task.PlateInfo.Barcode);
                IDrawerModule drawerFaulted = _drawerModules.FirstOrDefault(x =>
                    x.Name == plateDrawer?.Module?.Name && x.IsFaulted);
                // The hand's error code takes precedence over the factory's code.
                if (handfaulted || code != ServiceResponseCode.OK)
                {
                    ServiceResponseCode serviceResponseCode = handfaulted
                        ? _handModule.ErrorCode
                        : code;

                    _logger.LogDebug(
                        $"Cannot perform Task:{task}. Required module is faulty ({serviceResponseCode}).");
                    task.State = TaskState.Failed;
                    task.ErrorCode = serviceResponseCode;
                    TaskStateChanged?.Invoke(this, new TaskStateChangedEventArgs(task));
                    failedTasks.Add(task);
                    UpdateCommandsContainer(task);
                    continue;
                }

                // The drawer is found by the tracked barcode position, so a plate not in any
                // drawer never matches.
                if (command == null && drawerFaulted != null)
                {
                    ServiceResponseCode drawerFaultedCode = drawerFaulted.ErrorCode;

                    _logger.LogDebug(
                        $"Cannot perform Task:{task}. Required drawer {drawerFaulted.Name} is faulty ({drawerFaultedCode}).");
                    task.State = TaskState.Failed;
                    task.ErrorCode = drawerFaultedCode;
                    TaskStateChanged?.Invoke(this, new TaskStateChangedEventArgs(task));
                    failedTasks.Add(task);
                    UpdateCommandsContainer(task);
                    continue;
                }

                // No blocking modules means the task just waits for a later pass.
                if (modules == null)
                    continue;

                bool success = false;
                // Stops at the first module that TryExecuteReturnPlateToFreeModule reports as
                // handled. Example: with modules [M1,M2], if M1 returns false and M2 returns true,
                // exactly two calls are made.
                for (int j = 0; !success && j < modules.Count(); success = TryExecuteReturnPlateToFreeModule(modules.ElementAt(j++))) { }
            }

            // Failed tasks are removed after the loop so the indices used inside it stay valid.
            foreach (TTask task in failedTasks)
            {
                _logger.LogInfo($"Removing {task.GetType().Name}, could not be performed.");
                tasks.Remove(task);
            }
        }

        /// <summary>
        /// In-process tasks sort before all others; within the same group tasks sort by ascending
        /// priority. Example: an in-process task with priority 5 comes before a waiting task with
        /// priority 1.
        /// </summary>
        private static int CompareTaskPriority<TTask>(TTask task1, TTask task2) where TTask : TaskWithPlateBase
        {
            if (task1.State == TaskState.InProcess && task2.State == TaskState.InProcess)
            {
                return task1.PlateInfo.Priority.CompareTo(task2.PlateInfo.Priority);
            }

            else if (task1.State == TaskState.InProcess)
            {
                return -1;
            }

            else if (task2.State == TaskState.InProcess)
            {
                return 1;
            }

            return task1.PlateInfo.Priority.CompareTo(task2.PlateInfo.Priority);
        }

        /// <summary>
        /// Records which command owns the plate's barcode. A PCR command is always recorded, a move
        /// to a drawer is recorded, and any other move removes the entry. Any other command type
        /// throws.
        /// </summary>
        private void UpdateCommandsContainer(ICommand command, TaskWithPlateBase task)
        {
            switch (command)
            {
                case IPCRCommand pcrCommand:
                    _commandsContainer.AddOrReplaceCommand(task.PlateInfo.Barcode, pcrCommand);
                    break;

                case MovePlateCommand moveCommand:
                {
                    MovePlateTask moveTask = (MovePlateTask) task;
                    if (moveTask.Type == ReturnTaskType.MoveToDrawer)
                        _commandsContainer.AddOrReplaceCommand(task.PlateInfo.Barcode, moveCommand);
                    else
                        _commandsContainer.RemoveCommand(task.PlateInfo.Barcode);

                    break;
                }

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// For a failed task, only a MoveToWorkcell task drops the barcode's command entry; other
        /// tasks keep theirs.
        /// </summary>
        private void UpdateCommandsContainer(TaskWithPlateBase task)
        {
            if (task is MovePlateTask { Type: ReturnTaskType.MoveToWorkcell })
            {
                _commandsContainer.RemoveCommand(task.PlateInfo.Barcode);
            }
        }

        /// <summary>
        /// True means the module is handled: it is empty, it already holds a move, a command for
        /// the plate's next step can be built, or a new return-to-drawer move was queued and
        /// started. The first three checks only test whether a command can be built; the worker
        /// starts that command on a later pass. False means the plate could not be moved out.
        /// </summary>
        private bool TryExecuteReturnPlateToFreeModule(IModule module)
        {
            INormalProtocolCommand command = _commandsContainer.GetCommand(module);
            if (command == null || command is MovePlateCommand)
                return true;

            IPlateInfo stuckedPlate = command.ProtocolTask.PlateInfo;

            MovePlateTask moveTask = _tasksContainer.ReturnTasks.Find(e => e.PlateInfo.Equals(stuckedPlate));
            if (moveTask != null && _commandEvaluator.TryCreateMovePlateCommand(moveTask, out _) != null)
                return true;

            PrimeAndRollTask primeAndRollTask = _tasksContainer.PrimeAndRollTasks.Find(e => e.PlateInfo.Equals(stuckedPlate));
            if (primeAndRollTask != null && _commandEvaluator.TryCreatePcrCommand(primeAndRollTask, out _, out _) != null)
                return true;

            ThermocycleTask thermocycleTask = _tasksContainer.ThermoCyclerTasks.Find(e => e.PlateInfo.Equals(stuckedPlate));
            if (thermocycleTask != null && _commandEvaluator.TryCreatePcrCommand(thermocycleTask, out _, out _) != null)
                return true;

            MovePlateTask returnToDrawerTask = new MovePlateTask(stuckedPlate, ReturnTaskType.MoveToDrawer);
            // Carries the sealer setting of the occupying task over to the return move.
            returnToDrawerTask.IsAutomaticSealerUsed = command.ProtocolTask.IsAutomaticSealerUsed;
            moveTask = returnToDrawerTask;

            if (_commandEvaluator.TryCreateMovePlateCommand(moveTask, out _) != null)
            {
                _logger.LogDebug("Create return task to optimize module usage. Plate:" + stuckedPlate.Barcode
                                                                                       + ", Module:" + module.Name);
                _tasksContainer.ReturnTasks.Add(moveTask);
                _logger.LogInfo($"Added {nameof(MovePlateTask)} in order to return plate to free module. " + _tasksContainer);
                // Runs in the same lock hold as the caller, so the return can start immediately.
                // Because return tasks report no modules, this does not recurse further.
                ProcessNextReturnPlateTask();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Modules is set to null so that return tasks never trigger module freeing.
        /// </summary>
        private MovePlateCommand TryCreateMovePlate(MovePlateTask task, out ServiceResponseCode code, out IEnumerable<IModule> modules)
        {
            modules = null;
            return _commandEvaluator.TryCreateMovePlateCommand(task, out code);
        }

        #endregion
    }
}
