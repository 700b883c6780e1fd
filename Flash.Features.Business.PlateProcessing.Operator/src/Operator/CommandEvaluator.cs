/*
 * Decides whether a plate task can start now and, if it can, builds the matching command. For each
 * task, a shared prerequisite check does five things: it finds the plate (running command first,
 * then the drawer tracker), reads the hand sensor, checks the drawer slot, checks the origin
 * module and checks the hand. It then returns the plate's position, or null with a response code.
 * Each task builder then checks its target modules and either constructs a command wired to the
 * shared modules, operator, logger, message bus and tracker, or returns null, sometimes naming
 * busy target modules. Plate sensor readings are compared with the commands in the commands
 * container, and a mismatch puts the hand or module into a fault, so evaluating a task can change
 * module state.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.PrimeAndRollCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ThermocycleCommand;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator
{
    /// <summary>
    /// Holds no mutable state of its own. Every answer is computed from the live module, tracker
    /// and command container state at call time, so two calls in a row can give different results.
    /// </summary>
    internal sealed class CommandEvaluator
    {
        /// <summary>
        /// DrawerModules is indexed by a drawer's Module.ID throughout this class, so drawer IDs
        /// must be valid positions in that array.
        /// </summary>
        private readonly IModulesAccessor _modules;
        /// <summary>
        /// Received as commandNotifier. It is passed into every created command, and its
        /// InvalidPlatePosition blocks pickups from that drawer and blocks imaging altogether.
        /// </summary>
        private readonly NormalOperator _operator;
        private readonly ICommandsContainer _commandsContainer;
        private readonly IBarcodesTracker _barcodesTracker;
        private readonly ITcCompatibilityChecker _tcCompatibilityChecker;
        private readonly ICSWLogger _logger;
        private readonly ICacheService _cacheService;
        private readonly ISystemInformationProvider _systemInformationProvider;
        private readonly IPngMetadataHelper _pngFileService;
        private readonly IImagingChannelsProvider _imagingChannelsProvider;
        private readonly IAuditTrailService _auditTrailService;
        private readonly IMessageBus _messageBus;
        private readonly ICameraAutoFocusService _autoFocusService;
        private readonly IImagingHandPositionService _imagingHandPositionService;
        /// <summary>
        /// Passed only to ImagingCommand.
        /// </summary>
        private readonly string _resultDirectory;

        /// <summary>
        /// Only stores the dependencies; no argument is checked here.
        /// </summary>
        public CommandEvaluator(IModulesAccessor modulesAccessor, ICommandsContainer commandsContainer, IBarcodesTracker barcodesTracker, ITcCompatibilityChecker tcCompatibilityChecker, NormalOperator commandNotifier, string resultDirectory, ICSWLogger logger, ICacheService cacheService, ISystemInformationProvider systemInformationProvider, IPngMetadataHelper pngFileService, IAuditTrailService auditTrailService, IMessageBus messageBus, ICameraAutoFocusService autoFocusService, IImagingHandPositionService imagingHandPositionService, IImagingChannelsProvider imagingChannelsProvider)
        {
            _modules = modulesAccessor;
            _commandsContainer = commandsContainer;
            _barcodesTracker = barcodesTracker;
            _tcCompatibilityChecker = tcCompatibilityChecker;
            _operator = commandNotifier;
            _resultDirectory = resultDirectory;
            _logger = logger;
            _cacheService = cacheService;
            _systemInformationProvider = systemInformationProvider;
            _pngFileService = pngFileService;
            _auditTrailService = auditTrailService;
            _messageBus = messageBus;
            _autoFocusService = autoFocusService;
            _imagingHandPositionService = imagingHandPositionService;
            _imagingChannelsProvider = imagingChannelsProvider;
        }

        /// <summary>
        /// A plate that belongs to a running command is wherever that command last put it.
        /// Otherwise the drawer tracker is asked, and null means the barcode is not known in any
        /// drawer yet.
        /// </summary>
        public PlatePosition GetCurrentPlatePosition(string barcode)
        {
            var runningCommand = _commandsContainer.GetCommand(barcode);
            if (runningCommand != null)
            {
                return runningCommand.CurrentPlatePosition;
            }

            return _barcodesTracker.SearchBarcodeInDrawer(barcode);
        }

        /// <summary>
        /// Builds a command that returns the plate to the drawer slot the tracker has recorded for
        /// its barcode. It returns null when the slot, drawer or plate position does not allow it.
        /// The code is the one from the shared check, or the slot sensor fault if that check
        /// reported nothing.
        /// </summary>
        public MovePlateCommand TryCreateMovePlateCommand(MovePlateTask task, out ServiceResponseCode code)
        {
            // A null position does not stop the method here. The destination sensor is still read
            // so a sensor fault can be reported, and only the final condition rejects a null
            // position.
            var platePosition = IsCommonPTIRPrereqSatisfied(task.PlateInfo.Barcode, out code);

            var destination = _barcodesTracker.SearchBarcodeInDrawer(task.PlateInfo.Barcode);
            if (destination == null)
            {
                _logger.LogInfo("Cannot Find plate position in drawer, system need to rescan plates and make sure it is still there.");
                return null;
            }

            // The same tracker lookup gives both the destination slot and the drawer module that
            // owns it.
            var drawerModule = _modules.DrawerModules[destination.Module.ID];
            var message = $"{task.GetType().Name} {task.PlateInfo.Barcode},";

            var isPlatePresent = drawerModule.IsPlateExist(destination.DrawerSlot, out var faultCode);
            if (faultCode != ServiceResponseCode.NoError)
            {
                // An earlier code from the shared check wins; the sensor fault is only reported
                // when nothing else was.
                if (code == ServiceResponseCode.NoError)
                {
                    code = faultCode;
                }

                _logger.LogInfo($"{message} Cannot return plate. Error occurred while reading plate presence sensor");

                // A plate left on the hand with no way back into the drawer would block the hand,
                // so the hand is faulted as well as the task being refused.
                if (platePosition?.Module.ModuleType == ModuleType.Hand)
                {
                    _logger.LogError($"The plate {task.PlateInfo.Barcode} is on hand module but cannot be returned to the drawer because of" +
                                                  $" faulty sensor ({faultCode}). Mark hand module as faulted since it will not be able to do anything.");
                    _modules.HandModule.SetFault(faultCode);
                }

                return null;
            }

            // A plate currently in a drawer skips the occupied-slot test. When no command is
            // running, both positions come from the same drawer search, so the sensor would be
            // seeing this plate. For any other origin, including a null one, an occupied slot
            // refuses the return.
            if (platePosition?.Module.ModuleType != ModuleType.Drawer && isPlatePresent)
            {
                _logger.LogInfo($"{message} Cannot return plate. Destination slot has plate.");
                return null;
            }

            // The hand is allowed even when faulted, so a plate stranded on a faulted hand can
            // still be put back. A null position fails both comparisons, because null == false and
            // null == Hand are both false.
            if (drawerModule.CurrentState == DrawerModuleState.Homed &&
                !drawerModule.Booked &&
                (platePosition?.Module.IsFaulted == false || platePosition?.Module.ModuleType == ModuleType.Hand))
            {
                _logger.LogInfo($"{message} check Ok!");
                return new MovePlateCommand
                (
                    _modules.HandModule,
                    platePosition,
                    destination,
                    task,
                    drawerModule,
                    _operator,
                    _modules.ThermoCyclerModules,
                    _modules.BarcodeScannerModule,
                    _logger,
                    _messageBus,
                    _barcodesTracker
                );
            }

            _logger.LogInfo($"{message} check Failed! drawerState={drawerModule.CurrentState} drawerBooked={drawerModule.Booked} " +
                            $"platePos={platePosition} isPlatePosFault={platePosition?.Module.IsFaulted} code={code}");

            return null;
        }

        /// <summary>
        /// Dispatches to the builder for the task type, then refuses to start if any later task of
        /// the same plate would need a faulted module. This avoids taking a plate out for a
        /// protocol it cannot finish. BusyTargetModules is set on every path that returns, even
        /// when the command is null.
        /// </summary>
        public IPCRCommand TryCreatePcrCommand(ProgressiveTaskBase task, out ServiceResponseCode code, out IEnumerable<IModule> busyTargetModules)
        {
            IPCRCommand command;

            switch (task)
            {
                case PrimeAndRollTask primeAndRollTask:
                    command = TryCreatePrimeAndRollCommand(primeAndRollTask, out code, out var primerBooked);
                    // The prime-and-roll builder reports at most one busy module, so it is wrapped
                    // into a one-element array; null stays null.
                    busyTargetModules = primerBooked != null ? new[] { primerBooked } : null;
                    break;
                case ThermocycleTask thermocycleTask:
                    command = TryCreateThermocycleCommand(thermocycleTask, out code, out busyTargetModules);
                    break;
                case ImagingTask imagingTask:
                    busyTargetModules = null;
                    command = TryCreateImagingCommand(imagingTask, out code);
                    break;
                default:
                    // Only the three protocol task types are handled; any other
                    // ProgressiveTaskBase throws.
                    throw new NotSupportedException();
            }

            // The remaining-task check runs only when the builder left no error. It can also turn
            // a successful build into null, in which case the code names the first fault found.
            if (code == ServiceResponseCode.NoError)
            {
                _logger.LogDebug("Check if required module if remaining task does not contain faulty module.");
                foreach (var remainingTask in task.PlateInfo.RemainingTask)
                {
                    code = CheckIfRequiredModuleIsFaulted(remainingTask);
                    if (code != ServiceResponseCode.NoError)
                    {
                        _logger.LogInfo($"Required module for Task : {remainingTask} is faulty ({code}).");
                        return null;
                    }
                }
            }

            return command;
        }

        /// <summary>
        /// Maps a task to the fault of the module it needs. A thermocycle task is blocked only when
        /// every cycler is faulted, and then it reports the first cycler's code. An imaging task
        /// reports the imager's fault first, otherwise the first faulted drawer's code.
        /// </summary>
        private ServiceResponseCode CheckIfRequiredModuleIsFaulted(TaskWithPlateBase task) =>
          task switch
          {
              PrimeAndRollTask => _modules.PrimerRollerModule.ErrorCode,
              ThermocycleTask => _modules.ThermoCyclerModules.Any(x => !x.IsFaulted) ? 0 : _modules.ThermoCyclerModules[0].ErrorCode,
              ImagingTask => _modules.ImagerModule.IsFaulted ? _modules.ImagerModule.ErrorCode
                   : Array.Find(_modules.DrawerModules, x => x.IsFaulted)?.ErrorCode ?? 0,
              _ => 0
          };

        /// <summary>
        /// Code used when a module's sensor sees no plate although a command says it should hold
        /// one. Only drawer, primer-roller and cycler modules are mapped; any other type throws.
        /// </summary>
        private static ServiceResponseCode GetNotDetectedErrorCode(IModule module)
        {
            return module.ModuleType switch
            {
                ModuleType.Drawer => ServiceResponseCode.FailedToDetectPlate,
                ModuleType.PrimerRoller => ServiceResponseCode.PtPlateNotDetectedByPrimer,
                ModuleType.Cycler => ServiceResponseCode.CyclerPlateNotDetected,
                _ => throw new Exception($"Not handled module type. {module.ModuleType}"),
            };
        }

        /// <summary>
        /// Counterpart for a plate seen by the sensor when no command accounts for it, with the
        /// same module types and the same throw.
        /// </summary>
        private static ServiceResponseCode GetStillDetectedErrorCode(IModule module)
        {
            return module.ModuleType switch
            {
                ModuleType.Drawer => ServiceResponseCode.PlateStillDetected,
                ModuleType.PrimerRoller => ServiceResponseCode.PtPlateStillDetectedByPrimer,
                ModuleType.Cycler => ServiceResponseCode.CyclerPlateStillDetected,
                _ => throw new Exception($"Not handled module type. {module.ModuleType}"),
            };
        }

        /// <summary>
        /// Builds a prime-and-roll command when the plate can be picked up and the primer-roller is
        /// ready, unbooked and empty. When the primer is ready and unbooked but occupied, it
        /// returns null and names the primer as the busy module so the caller can tell waiting from
        /// failing.
        /// </summary>
        private PrimeAndRollCommand TryCreatePrimeAndRollCommand(PrimeAndRollTask task, out ServiceResponseCode code, out IModule busyTargetModule)
        {
            var message = task.GetType().Name + " " + task.PlateInfo.Barcode + ",";
            _logger.LogDebug($"{message} task='{task}'");
            var commonPrereq = IsCommonPTIRPrereqSatisfied(task.PlateInfo.Barcode, out code);
            // GetValueOrDefault turns a null reading that came with no error into false, which is
            // treated as an empty primer.
            var hasPlate = _modules.PrimerRollerModule.HasPlate(out var errorCode).GetValueOrDefault();
            if (errorCode != ServiceResponseCode.NoError)
            {
                code = errorCode;
                busyTargetModule = default!;
                _logger.LogWarn($"{message} Error occurred while reading primer plate sensor value.");
                return null;
            }

            // May fault the primer when the sensor disagrees with the command container. The next
            // line then picks up that new fault as the code.
            ValidatePlateInModule(hasPlate, _modules.PrimerRollerModule);
            code = _modules.PrimerRollerModule.IsFaulted ? _modules.PrimerRollerModule.ErrorCode : code;

            busyTargetModule = default!;

            if (commonPrereq?.Module.IsFaulted == false &&
                _modules.PrimerRollerModule.IsReadyToUnclamp() &&
                !_modules.PrimerRollerModule.Booked)
            {
                // Example: primer ready and unbooked, sensor reads a plate → no command, and
                // busyTargetModule is the primer.
                if (hasPlate == false)
                {
                    _logger.LogInfo($"{message} check OK!");
                    return new PrimeAndRollCommand(
                        _modules.PrimerRollerModule,
                        _modules.HandModule,
                        task,
                        commonPrereq,
                        _operator,
                        _modules.ThermoCyclerModules,
                        _modules.BarcodeScannerModule,
                        _logger,
                        _messageBus,
                        _barcodesTracker);
                }

                busyTargetModule = _modules.PrimerRollerModule;
            }

            _logger.LogInfo($"{message} check FAILED! commonPrereq={commonPrereq != null} primer_hasPlate={hasPlate} code={code} " +
                            $"primer_state={_modules.PrimerRollerModule.CurrentState} primer_booked={_modules.PrimerRollerModule.Booked}");
            return null;
        }

        /// <summary>
        /// Builds a thermocycle command on the first cycler that is capable of the task's cycles,
        /// ready to unclamp, unbooked and reads empty. When capable ready cyclers exist but are all
        /// occupied, it reports them, or the imager if the plate is there, as busy.
        /// </summary>
        private ThermocycleCommand TryCreateThermocycleCommand(ThermocycleTask task, out ServiceResponseCode code, out IEnumerable<IModule> busyTargetModules)
        {
            var message = task.GetType().Name + " " + task.PlateInfo.Barcode + ",";

            _logger.LogDebug($"{message} task='{task}'");

            var commonPrereq = IsCommonPTIRPrereqSatisfied(task.PlateInfo.Barcode, out code);
            busyTargetModules = default;

            foreach (var tc in _modules.ThermoCyclerModules)
            {
                // Every entry of ThermoCyclerModules is cast to TCModule, so any other module type
                // there throws InvalidCastException.
                var tcModule = (TCModule)tc;
                var hasPlate = tcModule.HasPlate(out var tcErrorCode);
                // A cycler whose sensor cannot be read is skipped for the consistency check only.
                // It can still be chosen later, since the capability and readiness filters do not
                // look at this reading.
                if (tcErrorCode != ServiceResponseCode.NoError || hasPlate == null)
                {
                    _logger.LogWarn($"{message} Error occurred while reading {tcModule.Name} plate sensor value ({tcErrorCode}).");
                    continue;
                }

                ValidatePlateInModule(hasPlate.Value, tcModule);
            }

            // check TC module capability, if no module is available to handle the task, then return null
            var validTCModules = Array.FindAll(_modules.ThermoCyclerModules, x => _tcCompatibilityChecker.CheckTcModuleCapability(task.Cycles, x)
                                                                                  == ServiceResponseCode.NoError);
            if (validTCModules.Length == 0)
            {
                // With no capable cycler, the first cycler's error code is reported.
                code = _modules.ThermoCyclerModules[0].ErrorCode;
                _logger.LogInfo($"{message} check FAILED! No module capable of running this task is available, code={code}");
                return null;
            }

            if (commonPrereq?.Module.IsFaulted == false)
            {
                // Collects state and booked flag of each capable cycler before the readiness
                // filter, so the failure log shows why each one was rejected.
                var debug = string.Empty;
                foreach (var tc in validTCModules)
                {
                    var tcModule = (TCModule)tc;
                    debug += $"| {tcModule.CurrentState} | {tcModule.Booked}";
                }

                // Readiness is checked only after capability, so the log above covers the capable
                // cyclers only.
                validTCModules = Array.FindAll(validTCModules, x => x.IsReadyToUnclamp() && !x.Booked);
                if (validTCModules.Length == 0)
                {
                    _logger.LogInfo($"{message} check FAILED! No homed/clamped and unbooked modules available, code={code} debug={debug}");
                    return null;
                }

                // A nullable comparison, so a cycler whose reading is null is never picked; only
                // an explicit false counts as empty.
                var tcModuleWithoutPlate = Array.Find(validTCModules, x => x.HasPlate(out _) == false);
                if (tcModuleWithoutPlate != null)
                {
                    _logger.LogInfo($"{message} check OK!");
                    return new ThermocycleCommand
                    (
                        _modules.HandModule,
                        tcModuleWithoutPlate,
                        task,
                        commonPrereq,
                        _operator,
                        _modules.ThermoCyclerModules,
                        _modules.BarcodeScannerModule,
                        _logger,
                        _auditTrailService,
                        _messageBus,
                        _barcodesTracker
                    );
                }

                // A plate sitting in the imager reports the imager as the busy module; otherwise
                // the capable, ready cyclers are reported because all of them hold plates.
                if (commonPrereq.Module is ImagerModule)
                {
                    busyTargetModules = new IModule[] { _modules.ImagerModule };
                }
                else
                {
                    busyTargetModules = validTCModules;
                }
            }

            _logger.LogInfo($"{message} check FAILED! No free module available, code={code} commonPrereq={commonPrereq != null}");
            return null;
        }

        /// <summary>
        /// Builds an imaging command when the plate can be picked up and the whole imaging path is
        /// free. That means every drawer homed and unbooked, the imager idle and unbooked, and no
        /// invalid plate position recorded by the operator.
        /// </summary>
        private ImagingCommand TryCreateImagingCommand(ImagingTask task, out ServiceResponseCode code)
        {
            var message = task.GetType().Name + " " + task.PlateInfo.Barcode + ",";

            _logger.LogInfo($"{message} task='{task}'");

            var commonPrereq = IsCommonPTIRPrereqSatisfied(task.PlateInfo.Barcode, out code);

            // An imager fault replaces the shared code; a faulted drawer is reported only when
            // there is no other error. The command below is built from the five flags, not from
            // this code.
            code = _modules.ImagerModule.IsFaulted ? _modules.ImagerModule.ErrorCode : code;
            if (code == ServiceResponseCode.NoError)
            {
                var faultyDrawer = Array.Find(_modules.DrawerModules, x => x.IsFaulted);
                if (faultyDrawer != null)
                {
                    code = faultyDrawer.ErrorCode;
                }
            }

            if (commonPrereq?.Module.IsFaulted == false)
            {
                var allDrawerRetracted = _modules.DrawerModules.All(x => x.CurrentState == DrawerModuleState.Homed);
                var allDrawerNotBooked = _modules.DrawerModules.All(x => !x.Booked);
                var imagerIdle = _modules.ImagerModule.CurrentState == ModuleState.Idle;
                var imagerNotBooked = !_modules.ImagerModule.Booked;
                // Despite the name, invalidPlate is true only when the operator has no
                // InvalidPlatePosition.
                var invalidPlate = _operator.InvalidPlatePosition == null;
                _logger.LogInfo($"{message} code={code} allDrawerRetracted={allDrawerRetracted} allDrawerNotBooked={allDrawerNotBooked} " +
                                $"imagerIdle={imagerIdle} imagerNotBooked={imagerNotBooked}");

                if (allDrawerRetracted && allDrawerNotBooked && imagerIdle && imagerNotBooked && invalidPlate)
                {
                    return new ImagingCommand
                    (
                        _modules.ImagerModule,
                        _modules.HandModule,
                        task,
                        commonPrereq,
                        _operator,
                        _resultDirectory,
                        _modules.ThermoCyclerModules,
                        _modules.BarcodeScannerModule,
                        _cacheService,
                        _logger,
                        _systemInformationProvider,
                        _pngFileService,
                        _imagingChannelsProvider,
                        _messageBus,
                        _autoFocusService,
                        _imagingHandPositionService,
                        _barcodesTracker
                    );
                }
            }

            _logger.LogInfo($"{message} check FAILED! commonPrereq={commonPrereq != null}, code={code}");

            return null;
        }

        /// <summary>
        /// Shared pickup check used by all four task builders. It returns the plate's current
        /// position when hand, drawer slot and origin module allow a pickup, otherwise null. The
        /// code stays NoError when the caller should simply wait, and carries a fault otherwise. A
        /// faulted origin is an exception: its position is returned together with the fault code,
        /// and callers decide through Module.IsFaulted.
        /// </summary>
        private PlatePosition IsCommonPTIRPrereqSatisfied(string barcode, out ServiceResponseCode code)
        {
            var platePosition = GetCurrentPlatePosition(barcode);
            code = ServiceResponseCode.NoError;

            // No position yet means the plate has not been scanned or tracked, so the code stays
            // NoError and the caller retries later.
            if (platePosition == null)
            {
                _logger.LogWarn("Plate position is not found (barcode: " + barcode + "). Wait for scan result.");
                return null;
            }

            _logger.LogDebug($"Plate is at {platePosition} (barcode: {barcode})");

            // 1. validate hand condition
            var hasPlate = _modules.HandModule.HasPlate(out var errorCode);
            if (errorCode != ServiceResponseCode.NoError)
            {
                code = errorCode;
                _logger.LogWarn("Error occurred while reading hand plate sensor value.");
                return null;
            }

            // May fault the hand. The fault is not checked again here, so it affects callers only
            // through module state.
            ValidatePlateInHand(hasPlate.Value);

            // Search current barcode in drawer.
            var platePositionAtDrawer = _barcodesTracker.SearchBarcodeInDrawer(barcode);
            if (platePositionAtDrawer == null)
            {
                _logger.LogWarn("Plate position in drawer could not be found (barcode: " + barcode + "). Wait for scan result.");
                return null;
            }

            var drawerModule = _modules.DrawerModules[platePositionAtDrawer.Module.ID];
            // The drawer slot's own status becomes the code, so a faulty slot refuses the task
            // with that slot's fault.
            code = drawerModule.Slots[platePositionAtDrawer.DrawerSlot].Status;
            if (code != ServiceResponseCode.NoError)
            {
                _logger.LogWarn($"Plate slot in drawer is faulty (barcode: {barcode}). {platePositionAtDrawer}.");
                return null;
            }

            // 2. validate origin module condition
            if (platePosition.Module.Booked)
            {
                // A booked origin module is a wait condition: null with no error code.
                _logger.LogInfo("Origin module is booked.");
                return null;
            }

            // The position is still returned after this, so a move command can recover a plate
            // from a faulted hand.
            if (platePosition.Module.IsFaulted)
            {
                code = platePosition.Module.ErrorCode;
            }

            if (platePosition is PlatePositionAtDrawer)
            {
                // A drawer origin also needs that drawer homed and unbooked. It must also not be
                // the module named by the operator's InvalidPlatePosition.
                var drawer = _modules.DrawerModules[platePosition.Module.ID];
                if (!(drawer.CurrentState == DrawerModuleState.Homed && !drawer.Booked) ||
                    platePosition.Module.Name == _operator.InvalidPlatePosition?.ModuleName)
                {
                    _logger.LogInfo("Drawer condition is not satisfied (barcode: " + barcode + ").");
                    return null;
                }
            }

            // Modules with a clamper must be ready to unclamp; modules without one are always
            // ready.
            bool readyToPickup = IsReadyToPickup(platePosition.Module);
            if (!readyToPickup)
            {
                _logger.LogInfo("Module is not ready for plate to be picked up.");
                return null;
            }

            // A plate on the hand or in the imager is expected to trip the hand sensor, because
            // ValidatePlateInHand counts an imager command as a plate in hand. For other origins
            // the hand must be empty and Free.
            if (_modules.HandModule.Free &&
                (platePosition.Module is HandModule or ImagerModule || hasPlate == false))
            {
                return platePosition;
            }

            _logger.LogInfo("Hand condition is not satisfied (barcode: " + barcode + ")");

            return null;
        }

        /// <summary>
        /// Only modules that implement IModuleWithClamper can refuse a pickup here.
        /// </summary>
        private static bool IsReadyToPickup(IModule module)
        {
            if (module is IModuleWithClamper clamper)
            {
                return clamper.IsReadyToUnclamp();
            }

            return true;
        }

        /// <summary>
        /// Compares the hand sensor with the commands that own the hand or the imager, and faults
        /// the hand on a mismatch. A booked or faulted hand is left alone, because its state is
        /// already explained or already failed.
        /// </summary>
        private void ValidatePlateInHand(bool hasPlate)
        {
            if (_modules.HandModule.Booked || _modules.HandModule.IsFaulted)
            {
                return;
            }

            var handCommand = _commandsContainer.GetCommand(_modules.HandModule);
            var imagerCommand = _commandsContainer.GetCommand(_modules.ImagerModule);

            // Example: sensor reads a plate, no hand command, imager command running → no fault,
            // since the imager command accounts for the plate.
            if (hasPlate && handCommand == null && imagerCommand == null)
            {
                _modules.HandModule.SetFault(ServiceResponseCode.HandUnexpectedPlateDetected);
                _logger.LogError(_modules.HandModule.Name + " has plate but system track that there should be no plate.");
            }
            else if (!hasPlate && (handCommand != null || imagerCommand != null))
            {
                _modules.HandModule.SetFault(ServiceResponseCode.HandPlateNotDetected);
                // With both commands present, the hand command's barcode is logged.
                var barcode = handCommand != null
                    ? handCommand.ProtocolTask.PlateInfo.Barcode
                    : imagerCommand.ProtocolTask.PlateInfo.Barcode;
                _logger.LogError(_modules.HandModule.Name + " doesn't have plate but system track that there should be plate. (" + barcode + ")");
            }
        }

        /// <summary>
        /// Same consistency check for a module with its own plate sensor. The error code is chosen
        /// by module type, so only drawer, primer-roller and cycler modules may be passed here.
        /// </summary>
        private void ValidatePlateInModule(bool hasPlate, IModule module)
        {
            if (module.Booked || module.IsFaulted)
            {
                return;
            }

            // The container is asked which command owns this module; an owning command means a
            // plate is expected inside.
            var command = _commandsContainer.GetCommand(module);

            if (hasPlate && command == null)
            {
                module.SetFault(GetStillDetectedErrorCode(module));
                _logger.LogError(module.Name + " has plate but system track that there should be no plate inside.");
            }
            else if (!hasPlate && command != null)
            {
                module.SetFault(GetNotDetectedErrorCode(module));
                _logger.LogError(module.Name + " doesn't have plate but system track that there should be plate inside (" + command.ProtocolTask.PlateInfo.Barcode + ").");
            }
        }
    }
}
