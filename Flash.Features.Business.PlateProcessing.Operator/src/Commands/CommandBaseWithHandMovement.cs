/*
 * Moves a plate between modules with the hand for derived commands, checking plate sensors before
 * and after each step. Retrieve picks a route: a thermocycler source goes through a retry loop
 * whose unclamp counter lives on the thermocycler and which ends in success, a fault or
 * plate-stuck handling, while any other source, or a sensor check, goes straight to RetrieveBase.
 * Store and RetrieveBase follow one pattern: validate presence, unclamp, move the hand, set
 * simulated sensors, validate again, update CurrentPlatePosition, then report the plate's module
 * to the barcode tracker in a finally block. Aborted and Interrupted are checked between hardware
 * steps, so an abort stops the sequence between moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Debugging.ExecutionTimeCounters;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Drawer.Interfaces;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Driver.Sensor;
using Microsoft.Extensions.Caching.Memory;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands;

/// <summary>
/// The plate movement log and the barcode tracker reports only happen when the command's task is a
/// TaskWithPlateBase, because only that type carries the plate's info and barcode.
/// </summary>
public abstract class CommandBaseWithHandMovement<TTask, TNotifier> : CommandBase<TTask, TNotifier>
    where TTask : TaskBase
    where TNotifier : ITriggerNotifier

{
    /// <summary>
    /// Tag put in front of every log line of the barcode fallback used when a drawer slot sensor
    /// disagrees with the expected plate presence.
    /// </summary>
    private const string BARCODE_SCAN_PREFIX = "[BarcodeScanWhileSensorFailsToDetectPlate]";

    private readonly IMessageBus _messageBus;
    private readonly IBarcodesTracker _barcodeTracker;
    private readonly IEnumerable<ITCModule> _thermoCyclerModules;
    /// <summary>
    /// Holds every TCModuleState except Idle and Initialized. MoveThermocyclersToSafePosition moves
    /// only the thermocyclers whose state is not in this array, so only Idle or Initialized ones
    /// are moved.
    /// </summary>
    private readonly TCModuleState[] _safeTCModuleStates;
    protected readonly IBarcodeScannerModule BarcodeScannerModule;
    protected readonly IHandModule HandModule;
    /// <summary>
    /// Checked before each hand or module step in Retrieve and Store. Nothing in this class sets
    /// it.
    /// </summary>
    protected bool Aborted;
    protected bool Interrupted;
    /// <summary>
    /// After a successful store this is the target position, and after a successful retrieve it is
    /// the hand. A failed or aborted move leaves it unchanged.
    /// </summary>
    public PlatePosition CurrentPlatePosition { get; private set; }

    protected CommandBaseWithHandMovement(IHandModule handModule, TTask task, TNotifier notifier,
        PlatePosition currentPlatePosition, IEnumerable<ITCModule> thermoCyclerModules,
        IBarcodeScannerModule barcodeScannerModule, Talbetra.Flash.Common.Logger.ICSWLogger logger, IMessageBus? messageBus,
        IBarcodesTracker barcodeTracker) : base(task, notifier, logger)
    {
        HandModule = handModule;
        CurrentPlatePosition = currentPlatePosition;
        _thermoCyclerModules = thermoCyclerModules;
        BarcodeScannerModule = barcodeScannerModule;
        // The bus may be null. ReportRetrieveAction calls it with a null-conditional, so
        // publishing is skipped in that case.
        _messageBus = messageBus!;
        _barcodeTracker = barcodeTracker;
        // only a clamped or open, idle thermocycler can be moved out of the hand's way
        _safeTCModuleStates = Enum.GetValues<TCModuleState>()
            .Where(state => state != TCModuleState.Idle && state != TCModuleState.Initialized).ToArray();
    }

    /// <summary>
    /// Does nothing but log when the command is aborted or interrupted. isSensorCheck forces the
    /// plain RetrieveBase path even for a thermocycler source, which skips the retry loop and its
    /// attempt counting.
    /// </summary>
    protected virtual void Retrieve(PlatePosition positionFrom, bool useAlternativeUnClamp = false,
        bool isSensorCheck = false)
    {
        if (!Aborted && !Interrupted)
        {
            if (positionFrom.Module is ITCModule && !isSensorCheck)
            {
                RetrieveFromThermocycler(positionFrom);
            }
            else
            {
                RetrieveBase(positionFrom, useAlternativeUnClamp);
            }
        }
        else
        {
            _logger.LogInfo("Command aborted before plate retrieve from " + positionFrom.Module.Name);
        }
    }

    /// <summary>
    /// Stores the plate held by the hand into positionTo. Passing false first checks that the
    /// target is empty and the hand holds a plate. Each abort check returns early, but the finally
    /// block still runs, logs FAILED and reports positionTo to the tracker.
    /// </summary>
    protected void Store(PlatePosition positionTo, bool useAlternativeUnClamp = false)
    {
        bool storeIsSucceed = false;
        try
        {
            ValidatePlatePresence(positionTo, false, "before store to");

            // Move TC to safe position to prevent collision in case it is clamped
            if (positionTo.Module is ImagerModule)
            {
                if (!Aborted && !Interrupted)
                {
                    // Runs only when the target is the imager. Idle or Initialized thermocyclers
                    // are moved out of the hand's path first.
                    MoveThermocyclersToSafePosition();
                }
                else
                {
                    _logger.LogInfo("Command aborted before move thermocycler module to safe position.");
                    return;
                }
            }

            // Unclamp module if needed because target position must be empty
            if (!Aborted && !Interrupted)
            {
                UnClampIfNeeded(positionTo, useAlternativeUnClamp);
            }
            else
            {
                _logger.LogInfo("Command aborted before unclamp module " + positionTo.Module.Name);
                return;
            }

            if (!Aborted && !Interrupted)
            {
                HandModule.Store(positionTo);
            }
            else
            {
                _logger.LogInfo("Command aborted before plate stored into module " + positionTo.Module.Name);
                return;
            }

            // Sets the simulated target and hand sensors before the next validation. Otherwise the
            // after-store check would fail in simulation.
            SimulateReleasePlate(positionTo);

            CurrentPlatePosition = positionTo;

            // Passing true here requires the plate to be in the target and the hand to be empty.
            // storeIsSucceed stays false if this throws.
            ValidatePlatePresence(positionTo, true, "after store to");
            storeIsSucceed = true;
        }
        finally
        {
            if (CommandTask is TaskWithPlateBase taskWithPlateBase)
            {
                _logger.LogInfo(
                    $"Plate movement tracker: ({(storeIsSucceed ? "SUCCESS" : "FAILED")}) " +
                    $"{taskWithPlateBase.PlateInfo.Barcode} => from {HandModule.Name} to {positionTo.Module.Name}");
                // Runs whether or not the store succeeded, so the tracker always gets positionTo
                // as the plate's module, even after a failure or an abort.
                _barcodeTracker.ReportPlatePosition(positionTo.Module.Name, taskWithPlateBase.PlateInfo);
            }
        }
    }

    /// <summary>
    /// Retries the retrieve while the thermocycler's UnclampIteration is at most
    /// MaxUnclampIterations. For example, with the counter at 1 and a max of 3, three failed
    /// attempts raise it to 4 and end the loop. The counter is only raised in the catch, and it is
    /// reset on each outcome this method handles, so the next call starts fresh.
    /// </summary>
    private void RetrieveFromThermocycler(PlatePosition fromPosition)
    {
        ITCModule thermocycler = fromPosition.Module as ITCModule;
        if (thermocycler is null)
        {
            throw new InvalidOperationException("Module must be ITCModule");
        }

        _logger.LogInfo($"Retrieving plate, attempts: {thermocycler.MaxUnclampIterations}");

        bool isRetryProcessed = false;
        var moduleId = thermocycler.ID;

        while (thermocycler.UnclampIteration <= thermocycler.MaxUnclampIterations)
        {
            var unclampIteration = thermocycler.UnclampIteration;
            
            try
            {
                _logger.LogInfo($"Retrieving plate from TC{moduleId}: Attempt {unclampIteration}");
                (var isHandHasPlate, var isTcHasPlate) = CheckPlateLocalization(HandModule, thermocycler);
                if (isHandHasPlate == false && isTcHasPlate)
                {
                    _logger.LogInfo($"Retrieving plate from TC{moduleId}: Attempt {unclampIteration}");
                    ReportRetrieveAction(false, unclampIteration);
                    RetrieveBase(fromPosition, false);
                }
                else if (isHandHasPlate && isTcHasPlate)
                {
                    _logger.LogError($"Plate detected in Hand and in TC{moduleId}");
                    HandModule.SetFault(ServiceResponseCode.ModuleOperationFailedPlateStillOnHand);
                    thermocycler.ResetUnclampIterations();
                    ReportRetrieveAction(true);
                    throw new ServiceResponseException($"Plate detected in Hand and in TC{moduleId}",
                        ServiceResponseCode.ModuleOperationFailedPlateStillOnHand);
                }
                
                (isHandHasPlate, isTcHasPlate) = CheckPlateLocalization(HandModule, thermocycler);
                if (!isTcHasPlate)
                {
                    if (isHandHasPlate)
                    {
                        _logger.LogInfo($"Retrieving plate from TC{moduleId}: Attempt {unclampIteration} - Success!");
                        HandModule.ReleaseHand();
                    }
                    else
                    {
                        // Error scenario that we (in theory) cannot hit.
                        _logger.LogInfo($"Plate is not in Hand and in TC{moduleId}");

                        HandModule.SetFault(ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved);
                        thermocycler.SetFault(ServiceResponseCode.TempControllerOperationFailedPlateNotRetrievedInternal);
                        // Leaves the loop with faults already set. The check after the loop then
                        // finds no plate in either place, resets the counter and throws.
                        break;
                    }

                    thermocycler.ResetUnclampIterations();
                    ReportRetrieveAction(true);
                    return;
                }
            }
            catch (ServiceResponseException e) when (e.ResponseCode ==
                                                    ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved)
            {
                _logger.LogError($"Retrieving plate from TC{moduleId}: Attempt {unclampIteration} - " +
                                 $"Error ({e.ResponseCode})! Cannot get plate from TC module. " +
                                 $"HandState: {HandModule.CurrentState}, TC{moduleId}: {thermocycler.CurrentState}");

                // try to retrieve the plate one more time
                thermocycler.IncreaseUnclampIteration();

                // Try number one intervention to ensure that Hand is released
                (HandModule as IPlateRetriever)?.PrepareForNextRetrieve();

                // The sticky-plate count rises at most once per call to this method, however many
                // attempts fail.
                if (!isRetryProcessed)
                {
                    thermocycler.IncrementStickyPlateSituationsCount();
                    isRetryProcessed = true;
                }
            }
        }

        // Marks the retrieve as finished whichever way the loop ended.
        ReportRetrieveAction(true);
        
        // Still didn't find the plate in any pipette state. It can only happen if "out-of-order" situation
        (var hasPlateInHand, var hasPlateInTc) = CheckPlateLocalization(HandModule, thermocycler);
        if (!hasPlateInHand && !hasPlateInTc)
        {
            _logger.LogError($"Plate is not in Hand and in TC{moduleId}");
            
            HandModule.SetFault(ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved);
            thermocycler.SetFault(ServiceResponseCode.TempControllerOperationFailedPlateNotRetrievedInternal);
            thermocycler.ResetUnclampIterations();
            
            throw new ServiceResponseException($"Plate is not in Hand and in TC{moduleId}",
                    ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved);
        }

        // Plate-stuck handling: PlateStuck is called on the thermocycler, the hand is released,
        // the counter is reset and the error is thrown. If the hand holds the plate here, no
        // branch matches and the method returns normally.
        if (hasPlateInTc && !hasPlateInHand)
        {
            _logger.LogError($"Hand cannot retrieve plate from TC module after {thermocycler.MaxUnclampIterations} attempts. " +
                $"ERROR: {ServiceResponseCode.ModuleOperationFailedPlateStuck}, " +
                $"HandState: {HandModule.CurrentState}, TC{moduleId}: {thermocycler.CurrentState}");

            // Do a workaround - move TC to unload to avoid collision and set TC to PlateStuck
            thermocycler.PlateStuck();
            _logger.LogInfo($"Module TC{moduleId} moved to avoid plate collision.");
            HandModule.ReleaseHand();
            thermocycler.ResetUnclampIterations();

            throw new ServiceResponseException("Plate stuck in cycler",
                ServiceResponseCode.ModuleOperationFailedPlateStuck);
        }
    }

    /// <summary>
    /// Sets IsRetrievingFromTc to true while attempts run and to false when they finish. It
    /// publishes the barcode with the current attempt number, or 0 once finished.
    /// </summary>
    private void ReportRetrieveAction(bool isFinished, int currentUnclampIteration = 0)
    {
        if (CommandTask is TaskWithPlateBase task)
        {
            task.IsRetrievingFromTc = !isFinished;
            
            _messageBus?.Publish(new RetrieveAttemptFromTcMessage(task.PlateInfo.Barcode, isFinished ? 0 : currentUnclampIteration));
        }
    }
    
    private static (bool isHandHasPlate, bool isTcHasPlate) CheckPlateLocalization(IHandModule handModule, ITCModule tcModule)
    {
        var isHandHasPlate = handModule.HasPlate();
        // A null thermocycler counts as having no plate.
        var isTcModuleHasPlate = tcModule?.HasPlate() ?? false;
        return (isHandHasPlate, isTcModuleHasPlate);
    }

    /// <summary>
    /// Retrieves from any module. It first checks that the module holds a plate and the hand is
    /// empty, then unclamps the module if needed and moves the hand. Any ServiceResponseException
    /// from the hand is rethrown by HandleRetrieveError, so the steps after it only run after a
    /// successful move.
    /// </summary>
    protected void RetrieveBase(PlatePosition positionFrom, bool useAlternativeUnClamp)
    {
        bool retrieveIsSucceed = false;
        try
        {
            ValidatePlatePresence(positionFrom, true, "before retrieve from");

            // Unclamp module if needed in normal case
            UnClampIfNeeded(positionFrom, useAlternativeUnClamp);

            try
            {
                HandModule.Retrieve(positionFrom);
            }
            catch (ServiceResponseException ex)
            {
                // handle exceptions, recover state and add log for retrieve method here only
                HandleRetrieveError(ex, positionFrom);
            }

            SimulateGrabPlate(positionFrom);

            ValidatePlatePresence(positionFrom, false, "after retrieve from");

            // The plate is now on the hand, so the position becomes the hand itself.
            CurrentPlatePosition = new PlatePosition(HandModule);
            retrieveIsSucceed = true;
        }
        finally
        {
            if (CommandTask is TaskWithPlateBase taskWithPlateBase)
            {
                _logger.LogInfo(
                    $"Plate movement tracker: ({(retrieveIsSucceed ? "SUCCESS" : "FAILED")}) " +
                    $"{taskWithPlateBase.PlateInfo.Barcode} => from {positionFrom.Module.Name} to {HandModule.Name}");
                // Runs on failure too, so the tracker gets the hand as the plate's module even if
                // the retrieve failed.
                _barcodeTracker.ReportPlatePosition(HandModule.Name, taskWithPlateBase.PlateInfo);
            }
        }

        // Only reached when no exception escaped, so the primer roller is clamped and homed only
        // after a successful retrieve.
        if (positionFrom.Module is PrimerRollerModule locateModule)
        {
            MovePrimerRollerToSafePosition(locateModule);
        }
    }

    /// <summary>
    /// Always rethrows ex. Only the reached-skid-without-plate code gets recovery first: the hand
    /// is cleared and homed, then a drawer slot gets that status, a TCModule clamps its cartridge,
    /// and any other module is faulted.
    /// </summary>
    private void HandleRetrieveError(ServiceResponseException ex, PlatePosition target)
    {
        _logger.LogException("Handling retrieve error", ex);
        switch (ex.ResponseCode)
        {
            case ServiceResponseCode.HandStateMovePlateFailedReachedSkidWithoutFindingPlate:
            {
                HandModule.ClearFault();
                HandModule.Home();
                if (target is PlatePositionAtDrawer drawerTarget)
                {
                    var module = (DrawerModule)drawerTarget.Module;
                    module.Slots[drawerTarget.DrawerSlot].SetStatus(ex.ResponseCode);
                }
                else if (target.Module is TCModule tcModule)
                {
                    tcModule.ClampCartridge();
                }
                else
                {
                    target.Module.SetFault(ex.ResponseCode);
                }
            }
                break;
        }

        throw ex;
    }

    /// <summary>
    /// Runs in the background without being awaited, so the calling command goes on at once.
    /// Failures are only logged, and the next task is triggered only after the clamp and home
    /// succeed.
    /// </summary>
    private void MovePrimerRollerToSafePosition(PrimerRollerModule module)
    {
        Task.Run(() =>
        {
            try
            {
                _logger.LogInfo($"Clamping {module.Name}.");
                module.Clamp();
                _logger.LogInfo($"Homing {module.Name}.");
                module.Home();
                Notifier?.TriggerProcessNextTask();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex.Message, ex);
            }
        });
    }

    /// <summary>
    /// Moves each Idle or Initialized thermocycler out of the way and triggers the next task after
    /// each move.
    /// </summary>
    private void MoveThermocyclersToSafePosition()
    {
        foreach (var tc in _thermoCyclerModules.Where(tc =>
                     !_safeTCModuleStates.Contains(((IModule<TCModuleState>)tc).CurrentState)))
        {
            _logger.LogInfo($"MoveToAvoidPlateCollision {tc.Name}.");
            tc.MoveToAvoidPlateCollision();
            Notifier?.TriggerProcessNextTask();
        }
    }

    /// <summary>
    /// Moves the hand to the drawer slot and scans it. Drawer module ID 0 scans the left region and
    /// any other ID scans the right. Returns whether a barcode was read.
    /// </summary>
    private bool ScanBarcode(PlatePositionAtDrawer drawerPosition, DrawerModule module)
    {
        _logger.LogInfo($"{BARCODE_SCAN_PREFIX} Move hand to scan, target={drawerPosition}");
        HandModule.MoveToScan(drawerPosition);

        _logger.LogInfo($"{BARCODE_SCAN_PREFIX} Scan, REQ target={drawerPosition}");
        // The simulated scanner is given the slot so that it can answer for that specific slot.
        if (this.BarcodeScannerModule.Scanner is ISimulatorBarcodeScanner)
        {
            ((ISimulatorBarcodeScanner)this.BarcodeScannerModule.Scanner).SetSlotToScan(drawerPosition.DrawerSlot);
        }

        string barcode;
        var scanned = module.ID == 0 ?
            BarcodeScannerModule.Scan(_barcodeTracker, out barcode, ScanRegion.Left) :
            BarcodeScannerModule.Scan(_barcodeTracker, out barcode, ScanRegion.Right);

        _logger.LogInfoForLogAnalyzer($"{BARCODE_SCAN_PREFIX} Scan, RES target={drawerPosition}, scanned={scanned} barcode={barcode}");

        return scanned;
    }

    /// <summary>
    /// Grabbing means the module becomes empty and the hand holds the plate.
    /// </summary>
    private void SimulateGrabPlate(PlatePosition position) => this.SimulatePlatePresence(position, false);

    /// <summary>
    /// value is the module's simulated presence and the hand gets the opposite. Each sensor is only
    /// set when its base sensor is a TrueFalseSensorSimulator, so with real sensors this does
    /// nothing. Modules other than drawer, primer roller and TCModule keep only the hand update.
    /// </summary>
    private void SimulatePlatePresence(PlatePosition position, bool value)
    {
        TrueFalseSensorSimulator sensor;

        switch (position.Module)
        {
            case DrawerModule drawerModule:
                var drawerTarget = (PlatePositionAtDrawer)position;
                var sensorAtDrawerSlot = drawerModule.Slots[drawerTarget.DrawerSlot].PlateSensor.BaseSensor as TrueFalseSensorSimulator;
                sensorAtDrawerSlot?.SetValue(value);
                break;
            case PrimerRollerModule locateModule:
                var sensorImagerLocator = locateModule.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator;
                sensorImagerLocator?.SetValue(value);
                break;
            case TCModule tc:
                var sensorTc = tc.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator;
                sensorTc?.SetValue(value);

                break;
        }

        sensor = this.HandModule.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator;
        sensor?.SetValue(!value);
    }

    private void SimulateReleasePlate(PlatePosition position)
    {
        // For modules other than drawer and imager, the target shows a plate and the hand shows
        // none. For the imager nothing is set, so the hand's simulated sensor keeps showing a
        // plate.
        if (position.Module.ModuleType is not (ModuleType.Drawer or ModuleType.Imager))
        {
            this.SimulatePlatePresence(position, true);
        }
        else if (position.Module.ModuleType is ModuleType.Drawer)
        {
            // the hand module sets the drawer slot's sensor itself; the hand's own is left to the command
            (this.HandModule.PlatePresenceSensor.BaseSensor as TrueFalseSensorSimulator)?.SetValue(false);
        }
    }

    /// <summary>
    /// Only primer roller and TCModule targets are unclamped. Any other module is left as is. The
    /// alternative flag picks ServiceUnClamp or ShortUnClamp.
    /// </summary>
    private void UnClampIfNeeded(PlatePosition position, bool useAlternativeUnClamp = false)
    {
        switch (position.Module)
        {
            case PrimerRollerModule locateModule:
                _logger.LogInfo($"Unclamping {locateModule.Name}. " +
                                $"{(useAlternativeUnClamp ? "ServiceUnClamp used" : "")}");
                if (useAlternativeUnClamp)
                {
                    locateModule.ServiceUnClamp();
                }
                else
                {
                    locateModule.UnClamp();
                }

                break;
            case TCModule tc:
                _logger.LogInfo($"Unclamping {tc.Name}. " +
                                $"{(useAlternativeUnClamp ? "ShortUnClamp used" : "")}");
                if (useAlternativeUnClamp)
                {
                    tc.ShortUnClamp();
                }
                else
                {
                    tc.UnClamp();
                }

                break;
        }
    }

    /// <summary>
    /// desiredCondition is whether the module should hold the plate, and the hand must show the
    /// opposite. For example, before a store false is passed, so a hand without a plate raises
    /// PlateNotRetrieved. The hand check is skipped for the imager and while the instrument is
    /// shutting down.
    /// </summary>
    private void ValidatePlatePresence(PlatePosition position, bool desiredCondition, string context)
    {
        if (position.Module is not ImagerModule)
        {
            if (this.HandModule.HasPlate() == desiredCondition)
            {
                if (Flash.Features.LowLevel.ApplicationLifecycle.Abstractions.ShutdownStatus.IsInstrumentShuttingDown == false)
                {
                    var responseCode = desiredCondition
                    ? ServiceResponseCode.ModuleOperationFailedPlateStillOnHand
                    : ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved;
                    // For this case the hand fault is set through the two-argument overload with
                    // false. Every other case uses the plain one.
                    if (this.IsSafeForAutoRetrieve(responseCode, position))
                    {
                        this.HandModule.SetFault(responseCode, false);
                    }
                    else
                    {
                        this.HandModule.SetFault(responseCode);
                    }

                    throw new ServiceResponseException($"Invalid {this.HandModule.Name} plate presence state {context} {position.Module.Name} ({responseCode})", responseCode);
                }
            }
        }

        switch (position.Module)
        {
            // For the imager, the hand must hold a plate both before and after the move, whatever
            // desiredCondition is.
            case ImagerModule imagerModule:
                    if (!this.HandModule.HasPlate())
                {
                    var responseCode = (ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved);
                        this.HandModule.SetFault(responseCode);
                        throw new ServiceResponseException($"Invalid {this.HandModule.Name} plate presence state {context} {position.Module.Name} ({responseCode})", responseCode);
                    }
                break;
            case PrimerRollerModule locateModule:
                if (locateModule.HasPlate() != desiredCondition)
                {
                    var responseCode = desiredCondition
                        ? ServiceResponseCode.PrimerRollerModuleOperationFailedPlateStillOnStage
                        : ServiceResponseCode.PrimerRollerModuleOperationFailedPlateNotRetrieved;
                    locateModule.SetFault(responseCode);
                    throw new ServiceResponseException($"Invalid {locateModule.Name} plate presence state {context} {position.Module.Name} ({responseCode})", responseCode);
                }

                break;
            case TCModule tc:
                // Before a retrieve an empty thermocycler gives the not-retrieved internal code.
                // Before a store a full thermocycler gives plate-stuck.
                if (tc.HasPlate() != desiredCondition)
                {
                    var responseCode = desiredCondition
                        ? ServiceResponseCode.TempControllerOperationFailedPlateNotRetrievedInternal
                        : ServiceResponseCode.ModuleOperationFailedPlateStuck;
                    tc.SetFault(responseCode);
                    throw new ServiceResponseException($"Invalid {tc.Name} plate presence state {context} {position.Module.Name} ({responseCode})", responseCode);
                }

                break;
            case DrawerModule drawerModule:
                var platePositionAtDrawer = (PlatePositionAtDrawer)position;
                this.ValidatePlatePresenceInDrawer(drawerModule, platePositionAtDrawer, desiredCondition, context);
                break;
        }
    }

    /// <summary>
    /// Only when a plate is expected in the slot and its sensor says otherwise is a barcode scan
    /// tried, thanks to the short-circuit in the next line. A successful read lets the step go on
    /// with just a log entry. An unexpected plate is never scanned and always sets the slot's
    /// status and throws.
    /// </summary>
    private void ValidatePlatePresenceInDrawer(DrawerModule drawerModule, PlatePositionAtDrawer platePositionAtDrawer, bool plateShouldBeInTheDrawer
        , string context)
    {
        var slot = drawerModule.Slots[platePositionAtDrawer.DrawerSlot];

        if (slot.IsPlatePresentInSlot != plateShouldBeInTheDrawer)
        {
            var plateScanned = plateShouldBeInTheDrawer && this.ScanBarcode(platePositionAtDrawer, drawerModule);

            if (plateScanned)
            {
                _logger.LogInfo($"{BARCODE_SCAN_PREFIX} Plate sensor did not recognize the plate but barcode scanner has successfully detected the barcode");
            }
            else
            {
                var responseCode = plateShouldBeInTheDrawer
                    ? ServiceResponseCode.DrawerModuleSlotPlateNotRetrieved
                    : ServiceResponseCode.DrawerModuleOperationFailedPlateNotDetectedInDrawerSlot;
                slot.SetStatus(responseCode);
                throw new ServiceResponseException($"Invalid {drawerModule.Name} plate presence state slot: {platePositionAtDrawer.DrawerSlot} {context} {platePositionAtDrawer.Module.Name} ({responseCode})",
                    responseCode);
            }
        }
    }

    /// <summary>
    /// True only for a not-retrieved hand fault at a thermocycler position while the hand is booked
    /// by an ImagingCommand or a MovePlateCommand.
    /// </summary>
    private bool IsSafeForAutoRetrieve(ServiceResponseCode responseCode, PlatePosition position)
    {
        return responseCode == ServiceResponseCode.ModuleOperationFailedPlateNotRetrieved
               && (this.HandModule.BookedBy is Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImagingCommand
                   || this.HandModule.BookedBy is Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand.MovePlateCommand)
               && (position.Module is ITCModule);
    }
}
