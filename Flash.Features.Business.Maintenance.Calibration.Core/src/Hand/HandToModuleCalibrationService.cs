/*
 * Handles maintenance requests that calibrate the hand against a drawer slot, the primer roller or
 * a thermocycler, and lets the user clamp, unclamp, grip and ungrip manually. Calibration starts a
 * GripperCalibrationCommand without awaiting it and parks it in the command container. State,
 * results and cancellation are then read back from that container, and no new calibration starts
 * while a command is parked. Clamp and grip requests start a command under the modules lock and
 * block until it finishes. Each request checks module health and whether the module is booked or
 * busy, and reports problems as a ServiceResponseCode.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Generic.ClamperCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.GripperCommand;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand
{
    public class HandToModuleCalibrationService : IHandToModuleCalibrationService
    {
        private readonly IGripperCalibrationProgressNotifier _griperCalibrationProgress;
        private readonly IMaintenanceCommandContainer _commandContainer;
        /// <summary>
        /// Holds the modules that can be clamped: the primer roller plus every thermocycler.
        /// Drawers are not in this list, so clamping a drawer by name returns
        /// NoModuleWithGivenName.
        /// </summary>
        private readonly IList<IModuleWithClamper> _moduleWithClamper;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;
        private readonly IHandModule _handModule;
        private readonly IDrawerModule[] _drawerModules;
        private readonly ITCModule[] _thermoCyclerModules;
        private readonly IPrimerRollerModule _primerRollerModule;

        public HandToModuleCalibrationService(
            IInstrumentModules modules,
            IHardwareInfo hardwareInfo,
            ICSWLogger logger,
            ICacheService cacheService,
            IGripperCalibrationProgressNotifier griperCalibrationProgress,
            IMaintenanceCommandContainer commandContainer)
        {
            _hardwareInfo = hardwareInfo;
            _logger = logger;
            _cacheService = cacheService;
            _griperCalibrationProgress = griperCalibrationProgress;
            _commandContainer = commandContainer;

            _primerRollerModule = modules.PrimerRoller;
            _handModule = modules.Hand;
            _drawerModules = modules.Drawers;
            _thermoCyclerModules = modules.TCModules;
            var moduleWithClamper = new List<IModuleWithClamper>() { _primerRollerModule };
            moduleWithClamper.AddRange(_thermoCyclerModules);
            _moduleWithClamper = moduleWithClamper;
        }

        public ServiceResponseCode UnClampModule(string moduleName)
        {
            return ClamperCommand(moduleName, false);
        }

        public ServiceResponseCode ClampModule(string moduleName)
        {
            return ClamperCommand(moduleName, true);
        }

        public ServiceResponseCode Grip()
        {
            return GripCommand(GripperTaskType.Grip);
        }

        public ServiceResponseCode Ungrip()
        {
            return GripCommand(GripperTaskType.UnGrip);
        }

        /// <summary>
        /// Single throws if no drawer has the given name, or if more than one does. The slot number
        /// goes into PlatePositionAtDrawer as given.
        /// </summary>
        public ServiceResponseCode CalibrateHandToDrawer(string moduleName, int slot)
        {
            var module = _drawerModules.Single(drawer => drawer.Name == moduleName);

            // Health is checked here before taking the lock. The primer and cycler paths check it
            // after the lock and after the parked-command check.
            if (!ValidationHelper.AreModulesHealthy(new IModule[] { _handModule, module }, out var moduleCode))
            {
                return moduleCode;
            }

            // The lock is held to the end of the method, so the parked-command check, the busy
            // checks and SetCommand all run under one lock.
            using var _ = _hardwareInfo.ModulesLock.Lock();
            var gripperCalibrationCommand = _commandContainer.GetCommand<GripperCalibrationCommand>();

            // A parked command blocks a new calibration even after it has finished. It stays
            // parked until CancelHandToModuleCalibration or a result read with sequences abandons
            // it.
            if (gripperCalibrationCommand != null)
            {
                return ServiceResponseCode.CommandAlreadyBooked;
            }

            // The drawer must be unbooked and Homed, and the hand must be Free. Any other
            // combination is reported as a running protocol.
            if (!(!module.Booked && module.CurrentState == DrawerModuleState.Homed) || !_handModule.Free)
            {
                return ServiceResponseCode.CannotRunUiCommandWhenRunningProtocol;
            }

            var task = new GripperCalibrationTask(new PlatePositionAtDrawer(module, slot));
            gripperCalibrationCommand = new GripperCalibrationCommand(
                _handModule,
                task,
                _griperCalibrationProgress,
                _cacheService.GetHandSequenceTemplate(ModuleType.Module),
                _cacheService.GetHandTeachingSettings(task.TargetName),
                _cacheService.GetHandTeachingOffset(),
                _cacheService.GetPlateReferenceSettings(ModuleType.Module),
                _hardwareInfo.InstrumentSettings.Type,
                _logger);
            // The command is parked before it starts, so GetCurrentState and
            // CancelHandToModuleCalibration can find it immediately.
            _commandContainer.SetCommand(gripperCalibrationCommand);
            // Not awaited, so Success means the calibration was started, not that it finished.
            // Progress goes through the notifier and GetCurrentState.
            gripperCalibrationCommand.RunAsync();

            return ServiceResponseCode.Success;
        }

        public ServiceResponseCode CalibrateHandToPrimer()
        {
            using var _ = _hardwareInfo.ModulesLock.Lock();
            var gripperCalibrationCommand = _commandContainer.GetCommand<GripperCalibrationCommand>();
            if (gripperCalibrationCommand != null)
            {
                return ServiceResponseCode.CommandAlreadyBooked;
            }

            if (!ValidationHelper.AreModulesHealthy(new IModule[] { _handModule, _primerRollerModule }, out var moduleCode))
            {
                return moduleCode;
            }

            if (_primerRollerModule.Booked || !_handModule.Free)
            {
                return ServiceResponseCode.CannotRunUiCommandWhenRunningProtocol;
            }

            // The task's TargetName selects which hand teaching settings are fetched below.
            var task = new GripperCalibrationTask(new(_primerRollerModule));
            gripperCalibrationCommand = new GripperCalibrationCommand(
                              _handModule,
                              task,
                              _griperCalibrationProgress,
                              _cacheService.GetHandSequenceTemplate(ModuleType.PrimerRoller),
                              _cacheService.GetHandTeachingSettings(task.TargetName),
                              _cacheService.GetHandTeachingOffset(),
                              _cacheService.GetPlateReferenceSettings(ModuleType.PrimerRoller),
                              _hardwareInfo.InstrumentSettings.Type,
                              _logger);
            _commandContainer.SetCommand(gripperCalibrationCommand);
            gripperCalibrationCommand.RunAsync();

            return ServiceResponseCode.Success;
        }

        public ServiceResponseCode CalibrateHandToCycler(string moduleName)
        {
            // First throws if no thermocycler has this name. Unlike the drawer path, duplicate
            // names are not rejected.
            var module = _thermoCyclerModules.First(e => e.Name == moduleName);

            using var _ = _hardwareInfo.ModulesLock.Lock();
            var gripperCalibrationCommand = _commandContainer.GetCommand<GripperCalibrationCommand>();
            if (gripperCalibrationCommand != null)
            {
                return ServiceResponseCode.CommandAlreadyBooked;
            }

            if (!ValidationHelper.AreModulesHealthy(new IModule[] { _handModule, module }, out var moduleCode))
            {
                return moduleCode;
            }

            if (module.Booked || !_handModule.Free)
            {
                return ServiceResponseCode.CannotRunUiCommandWhenRunningProtocol;
            }

            var task = new GripperCalibrationTask(new(module));
            gripperCalibrationCommand = new GripperCalibrationCommand(
                _handModule,
                task,
                _griperCalibrationProgress,
                _cacheService.GetHandSequenceTemplate(Flash.DataModel.Modules.ModuleType.Cycler),
                _cacheService.GetHandTeachingSettings(task.TargetName),
                _cacheService.GetHandTeachingOffset(),
                _cacheService.GetPlateReferenceSettings(ModuleType.Cycler),
                _hardwareInfo.InstrumentSettings.Type,
                _logger);
            _commandContainer.SetCommand(gripperCalibrationCommand);
            gripperCalibrationCommand.RunAsync();

            return ServiceResponseCode.Success;
        }

        /// <summary>
        /// Aborts the parked command if there is one and abandons it either way, so a later
        /// calibration can start.
        /// </summary>
        public void CancelHandToModuleCalibration()
        {
            _commandContainer.GetCommand<GripperCalibrationCommand>()?.Abort();
            _commandContainer.AbandonCommand<GripperCalibrationCommand>();
        }

        public bool IsHandGripping()
        {
            // Reads the gripper arm state directly, without taking the modules lock.
            return _handModule.GripperArm.IsFullyActivated();
        }

        /// <summary>
        /// Returns null while no command is parked or while its sequences are not ready. Once
        /// sequences are present the command is abandoned, so the result can be read only once and
        /// a second call returns null.
        /// </summary>
        public IDictionary<SequenceCacheKey, Flash.Configuration.Sequence.ModuleSequence>? GetHandToModuleCalibrationResult()
        {
            var result = _commandContainer.GetCommand<GripperCalibrationCommand>()?.GetResult();
            if (result?.Sequences != null)
            {
                _commandContainer.AbandonCommand<GripperCalibrationCommand>();
            }

            return result?.Sequences;
        }

        /// <summary>
        /// Returns an empty list when no calibration is parked, otherwise a single entry. Drawer
        /// targets also report their slot.
        /// </summary>
        public IList<GripperCalibrationState> GetCurrentState()
        {
            var result = new List<GripperCalibrationState>();
            var gripperCalibrationCommand = _commandContainer.GetCommand<GripperCalibrationCommand>();
            if (gripperCalibrationCommand != null)
            {
                GripperCalibrationState state;
                if (gripperCalibrationCommand.CurrentTask.TargetCalibration is PlatePositionAtDrawer platePositionAtDrawer)
                {
                    state = new GripperCalibrationStateAtDrawer(
                        platePositionAtDrawer.Module.Name,
                        gripperCalibrationCommand.CalibratedAxis,
                        platePositionAtDrawer.DrawerSlot,
                        gripperCalibrationCommand.CurrentTask.ErrorCode);
                }
                else
                {
                    state = new GripperCalibrationState(gripperCalibrationCommand.CurrentTask.TargetCalibration.Module.Name, gripperCalibrationCommand.CalibratedAxis, gripperCalibrationCommand.CurrentTask.ErrorCode);
                }

                result.Add(state);
            }

            return result;
        }

        /// <summary>
        /// Looks up the module by name and checks its health. Then, under the lock, it starts a
        /// ClamperCommand only if the module is not booked. A booked module leaves task null, and
        /// the method returns CannotRunUiCommandWhenRunningProtocol.
        /// </summary>
        private ServiceResponseCode ClamperCommand(string moduleName, bool isClamp)
        {
            Task<ServiceResponseCode>? task = null;
            var module = _moduleWithClamper.FirstOrDefault(m => m.Name == moduleName);
            if (module == null)
            {
                return ServiceResponseCode.NoModuleWithGivenName;
            }

            if (!ValidationHelper.IsModuleHealthy(module, out var moduleCode))
            {
                return moduleCode;
            }

            using (_hardwareInfo.ModulesLock.Lock())
            {
                if (!module.Booked)
                {
                    var command = new ClamperCommand(module, isClamp, _logger);
                    // ContinueWith runs even if RunAsync faults and ignores the exception, so the
                    // task's result is always the command's ErrorCode.
                    task = command.RunAsync().ContinueWith(_ => command.ErrorCode);
                }
            }

            // Blocking on Result happens after the lock is released, so other users of the lock
            // are not held while the clamp moves.
            return task?.Result ?? ServiceResponseCode.CannotRunUiCommandWhenRunningProtocol;
        }

        /// <summary>
        /// Runs a grip or ungrip on a healthy, unbooked and Idle hand, waits for it, and returns
        /// the gripper task's ErrorCode.
        /// </summary>
        private ServiceResponseCode GripCommand(GripperTaskType gripType)
        {
            if (!ValidationHelper.IsModuleHealthy(_handModule, out var moduleCode))
            {
                return moduleCode;
            }

            Task? task;
            GripperTask gripperTask;
            using (_hardwareInfo.ModulesLock.Lock())
            {
                if (_handModule.Booked || _handModule.CurrentState != ModuleState.Idle)
                {
                    return ServiceResponseCode.CannotRunUiCommandWhenRunningProtocol;
                }

                gripperTask = new GripperTask(gripType);
                var command = new GripperCommand(_handModule, gripperTask, null, _logger);
                task = command.RunAsync();
            }

            // Waits outside the lock. A fault in RunAsync surfaces here as an AggregateException
            // rather than as an error code.
            task.Wait();
            return gripperTask.ErrorCode;
        }
    }
}
