/*
 * Decides whether a drawer request may run and, if it may, builds a DrawerCommand and returns a
 * task that yields the completed response. EjectOrRetractDrawer and HomeDrawer look the drawer up
 * by ID and turn away faulty or booked drawers with an already-completed task. Otherwise
 * EjectOrRetractDrawer picks the move from the drawer's current state: an eject goes through the
 * extra cross-module checks in EjectDrawer, and a retract goes through PerformDrawerCommandAsync.
 * The shared state is the drawer list in IHardwareInfo, whose BookedBy field marks drawers in use.
 * DrawerService calls both public methods while it holds the modules lock, so these checks and the
 * booking do not interleave with another request.
 */
using System.Linq;
using System.Threading.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.Common.ServiceResponse;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer
{
    internal sealed class DrawerCommandHandler
    {
        private readonly ICommandsContainer _commandsContainer;
        private readonly ICommandNotifier _commandNotifier;
        private readonly IBarcodesTracker _barcodesTracker;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICSWLogger _logger;

        public DrawerCommandHandler(
            ICommandsContainer commandsContainer,
            ICommandNotifier commandNotifier,
            IBarcodesTracker barcodesTracker,
            IHardwareInfo hardwareInfo,
            ICSWLogger logger)
        {
            _commandsContainer = commandsContainer;
            _commandNotifier = commandNotifier;
            _barcodesTracker = barcodesTracker;
            _hardwareInfo = hardwareInfo;
            _logger = logger;
        }

        /// <summary>
        /// Rejections come back as completed tasks; a chosen move comes back as a task that ends
        /// when the command ends. currentState is set only when a move is chosen, and holds the
        /// state before the move: Ejected for a retract, Homed for an eject. It stays null after a
        /// fault, booking or unknown-state rejection. An eject that EjectDrawer later refuses still
        /// leaves currentState as Homed.
        /// </summary>
        public Task<EjectRetractCompletedResponse> EjectOrRetractDrawer(int drawerID, out DrawerModuleState? currentState)
        {
            currentState = null;
            // First throws if no drawer has this ID.
            var drawer = _hardwareInfo.DrawerModules.First(d => d.ID == drawerID);
            var moduleName = drawer.Name;
            
            // This text is used only in the log line below; a drawer in any other state gets a
            // descriptive message instead of a verb.
            var commandString = drawer.CurrentState switch
            {
                DrawerModuleState.Ejected => "Retract",
                DrawerModuleState.Homed => "Eject",
                _ => $"...problem, drawer in state {drawer.CurrentState}"
            };
            
            _logger.LogInfo($"Preparing to {commandString} drawer with Id: {drawerID}, Name: {moduleName}");

            if (drawer.CurrentState == DrawerModuleState.Fault)
            {
                _logger.LogInfo($"EjectOrRetractDrawer, selected module is faulty, request ignored.");
                return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID,
                    ServiceResponseCode.DrawerIsFaulty));
            }

            // A drawer booked by a DrawerCommand is reported busy, and one booked by any other
            // object is reported booked. A null BookedBy falls through to the state switch.
            switch (drawer.BookedBy)
            {
                case DrawerCommand:
                    _logger.LogInfo($"Still busy performing previous task, request ignored.");
                    return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID,
                        ServiceResponseCode.DrawerIsBusy));
                case not null:
                    _logger.LogInfo($"Request rejected drawer booked by {drawer.BookedBy?.GetType()}.");
                    return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID,
                        ServiceResponseCode.DrawerIsBooked));
            }

            switch (drawer.CurrentState)
            {
                // A drawer that is still ejecting is treated as ejected, so a second request
                // retracts it.
                case DrawerModuleState.Ejected:
                case DrawerModuleState.Ejecting:
                    currentState = DrawerModuleState.Ejected;
                    return RetractDrawer(drawerID, moduleName);
                case DrawerModuleState.Homed:
                    currentState = DrawerModuleState.Homed;
                    return EjectDrawer(drawerID, moduleName);
                // Any other state is answered with DrawerIsBusy and nothing moves.
                default:
                    _logger.LogWarn(
                        $"[DrawerCommandHandler], unknown device state {drawer.CurrentState}. EjectRetract request ignored.");
                    return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID, ServiceResponseCode.DrawerIsBusy));
            }
        }

        /// <summary>
        /// Applies the same fault and booking checks as EjectOrRetractDrawer but has no state
        /// switch, so any drawer that is neither faulty nor booked is homed. The final state in the
        /// response is always Homed.
        /// </summary>
        public Task<HomeCompletedResponse> HomeDrawer(int drawerID)
        {
            var drawer = _hardwareInfo.DrawerModules.First(d => d.ID == drawerID);
            var drawerName = drawer.Name;

            _logger.LogInfo($"Preparing to {DrawerTaskType.Home} drawer with Id: {drawer.ID}, Name: {drawer.Name}");

            if (drawer.CurrentState == DrawerModuleState.Fault)
            {
                return Task.FromResult(new HomeCompletedResponse(drawerName, ServiceResponseCode.DrawerIsFaulty));
            }

            switch (drawer.BookedBy)
            {
                case DrawerCommand:
                    return Task.FromResult(new HomeCompletedResponse(drawerName, ServiceResponseCode.DrawerIsBusy));
                case not null:
                    return Task.FromResult(new HomeCompletedResponse(drawerName, ServiceResponseCode.DrawerIsBooked));
            }

            var drawerTask = new DrawerTask(DrawerTaskType.Home, drawerID);
            // RunHomeAsync starts homing here, before the method returns and while the caller
            // still holds its lock. The Task.Run only waits, and drawerTask.ErrorCode is read
            // after Wait so that it holds the outcome.
            var command = new DrawerCommand(
                drawerTask,
                _hardwareInfo.DrawerModules[drawerID],
                _commandNotifier,
                _logger).RunHomeAsync();

            return Task.Run(() =>
            {
                command.Wait();
                return new HomeCompletedResponse(
                    drawerName,
                    drawerTask.ErrorCode,
                    GetDrawerModuleFinalStateFromDrawerTaskType(DrawerTaskType.Home));
            });
        }

        /// <summary>
        /// Only one drawer may be out at a time. The eject is refused if any drawer is booked by an
        /// eject command or any other drawer is in Ejected. These refusals still report Ejected as
        /// the final state.
        /// </summary>
        private Task<EjectRetractCompletedResponse> EjectDrawer(int drawerID, string moduleName)
        {
            _logger.LogDebug($"Evaluating request to eject for {moduleName}.");

            // This check does not exclude drawerID itself, but a drawer booked by any
            // DrawerCommand was already rejected by the caller.
            var isAnotherDrawerBeingEjected = _hardwareInfo.DrawerModules
                .Any(x => x.BookedBy is DrawerCommand
                { CurrentTask.Type: DrawerTaskType.Eject });

            var isAnotherDrawerAlreadyEjected =
                _hardwareInfo.DrawerModules.Any(
                    x => x.ID != drawerID && x.CurrentState == DrawerModuleState.Ejected);

            if (isAnotherDrawerBeingEjected || isAnotherDrawerAlreadyEjected)
            {
                _logger.LogWarn($"Request to eject {moduleName} rejected. Another drawer is being/already in ejected state.");
                return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID,
                    ServiceResponseCode.AnotherDrawerEjectionOngoingOrSucceed,
                    DrawerModuleState.Ejected));
            }

            // result stays true only if every slot reports no plate and the tracker still holds a
            // barcode for that slot, meaning all of this drawer's plates are elsewhere. Example:
            // with SlotCount 3, slot 0 empty with a barcode and slot 1 holding a plate, result
            // turns false at slot 1 and slot 2 is never read.
            var result = true;
            var slot = 0;
            var drawerModule = _hardwareInfo.DrawerModules[drawerID];

            _logger.LogDebug(
                $"Check plates before eject, if all plates which belong to this drawer is on another module (e.g. hand/prime/thermo), reject request.");
            
            // The do-while reads slot 0 even when SlotCount is 0.
            do
            {
                var dummy = drawerModule.IsPlateExist(slot, out var error);
                // A read error counts as a plate being present, which ends the scan with result
                // false.
                if (error != ServiceResponseCode.Ok)
                {
                    dummy = true;
                }
                if (dummy || string.IsNullOrEmpty(_barcodesTracker.GetPlateBarcodeAt(drawerID, slot)))
                {
                    result = false;
                    _logger.LogDebug($"Slot {slot} has valid condition.");
                }

                ++slot;
                
            } while (result && slot < drawerModule.SlotCount);
            
            // Only when all the drawer's plates are away is the eject refused because of other
            // modules, that is, when the primer roller, the hand or any thermocycler holds a
            // plate.
            if (result)
            {
                var doesAnotherModuleHavePlate = _hardwareInfo.PrimerRollerModule.HasPlate()
                                                 || _hardwareInfo.HandModule.HasPlate()
                                                 || _hardwareInfo.ThermoCyclerModules.Any(t => t.HasPlate());
                if (doesAnotherModuleHavePlate)
                {
                    _logger.LogWarn(
                        $"Request to eject {moduleName} rejected. All plates which belong to this drawer is on another module.");
                    return Task.FromResult(new EjectRetractCompletedResponse(moduleName, drawerID,
                        ServiceResponseCode.SomePlateAreAtOtherModule,
                        DrawerModuleState.Ejected));
                }
            }

            // The interruption is requested now, but its task is awaited inside Task.Run before
            // the drawer moves.
            var interruptingImaging = _commandsContainer.InterruptAnyOngoingImagingCommand();
                
            var drawerTask = new DrawerTask(DrawerTaskType.Eject, drawerID);
            var command = new DrawerCommand(
                drawerTask,
                _hardwareInfo.DrawerModules[drawerID],
                _commandNotifier,
                _logger);
            // Booking before returning, while the caller still holds the modules lock, makes a
            // concurrent request see this drawer as busy and trips the eject check above for other
            // drawers.
            _hardwareInfo.DrawerModules[drawerID].BookedBy = command;

            // The drawer moves only after imaging has been interrupted. Wait rethrows failures
            // wrapped in an AggregateException.
            return Task.Run(() =>
            {
                interruptingImaging.Wait();
                command.RunAsync().Wait();
                return new EjectRetractCompletedResponse(moduleName, drawerID, drawerTask.ErrorCode,
                    DrawerModuleState.Ejected);
            });
        }

        /// <summary>
        /// Anything other than Eject maps to Homed, so both Retract and Home report Homed.
        /// </summary>
        private static DrawerModuleState GetDrawerModuleFinalStateFromDrawerTaskType(DrawerTaskType taskType) =>
            taskType == DrawerTaskType.Eject ? DrawerModuleState.Ejected : DrawerModuleState.Homed;

        /// <summary>
        /// Starts the command at once and returns a task that waits for it, then reports
        /// drawerTask.ErrorCode and the final state mapped from type. This method sets no BookedBy
        /// itself.
        /// </summary>
        private Task<EjectRetractCompletedResponse> PerformDrawerCommandAsync(int drawerId, DrawerTaskType type,
            string moduleName)
        {
            var drawerTask = new DrawerTask(type, drawerId);
            var command = new DrawerCommand(
                drawerTask,
                _hardwareInfo.DrawerModules[drawerId],
                _commandNotifier,
                _logger).RunAsync();

            return Task.Run(() =>
            {
                command.Wait();
                return new EjectRetractCompletedResponse(moduleName, drawerId, drawerTask.ErrorCode,
                    GetDrawerModuleFinalStateFromDrawerTaskType(type));
            });
        }
        
        private Task<EjectRetractCompletedResponse> RetractDrawer(int drawerID, string moduleName)
        {
            return PerformDrawerCommandAsync(drawerID, DrawerTaskType.Retract, moduleName);
        }
    }
}
