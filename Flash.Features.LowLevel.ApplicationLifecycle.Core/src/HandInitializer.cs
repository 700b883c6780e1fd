/*
 * Brings the hand module up at startup and moves plates left in the hand or in other plate-holding
 * modules back into drawer slots. PerformInitialization initializes the hand and checks the cached
 * latching error. It then homes the arm, empties the hand and homes the hand, faulting the module
 * and throwing if a step fails. The return methods empty the hand first and then each module that
 * reports a plate. They run move commands synchronously and read each outcome from the task's
 * error code. A list of free drawer slots is loaded once, on first need, and shared by all these
 * paths; moves take entries from its front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Instrument;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.RecoverPlateInHandCommand;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Tasks;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    public class HandInitializer : IHandInitializer, IPlateReturn
    {
        private readonly IAvailableSlotHelper _availableSlotHelper;
        private readonly IMessageBus _messageBus;
        private readonly IBarcodesTracker _barcodesTracker;
        private readonly IBarcodeScannerModule _barcodeScannerModule;
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;
        private readonly Flash.Module.Drawer.IDrawerModule[] _drawerModules;
        private readonly InstrumentSettingsJson _instrumentSettings;
        private readonly ITCModule[] _thermoCyclerModules;
        private readonly IModule[] _modulesWithPlate;

        /// <summary>
        /// Free drawer slots. The list stays null until a recovery path first needs it and is then
        /// kept for the life of this instance. Entries are removed from the front as plates are
        /// moved, so later calls are offered only slots this instance has not used yet.
        /// </summary>
        private IList<PlatePositionAtDrawer> _availableSlots;

        public HandInitializer(IHardwareInfo hardwareInfo, ICacheService cacheService, ICSWLogger logger, IAvailableSlotHelper availableSlotHelper, IMessageBus messageBus, IBarcodesTracker barcodesTracker)
        {
            _cacheService = cacheService;
            Module = hardwareInfo.HandModule;
            _drawerModules = hardwareInfo.DrawerModules;
            _thermoCyclerModules = hardwareInfo.ThermoCyclerModules;
            _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;
            _logger = logger;
            _availableSlotHelper = availableSlotHelper;
            _messageBus = messageBus;
            _barcodesTracker = barcodesTracker;

            _instrumentSettings = hardwareInfo.InstrumentSettings;
            // Copied to an array once, so the set of modules scanned for abandoned plates is fixed
            // at construction.
            _modulesWithPlate = hardwareInfo.ModulesWithPlate.ToArray();

            _availableSlots = null;
        }

        public IHandModule Module { get; }

        public void PerformInitialization()
        {
            var handModuleSettings = _cacheService.GetHandModuleSettings();
            var latchingError = (ServiceResponseCode) handModuleSettings.LatchingError;

            _logger.LogInfo($"Start initializing ... {Module.Name}, State before initialization - LatchingError: {latchingError}, IsFaulted: {Module.IsFaulted}, CurrentState: {Module.CurrentState}.");
            Module.Initialize();

            // The latching error is read again after Initialize, so the check below uses the value
            // cached once initialization has run, not the one logged beforehand.
            handModuleSettings = _cacheService.GetHandModuleSettings();
            latchingError = (ServiceResponseCode) handModuleSettings.LatchingError;

            // A latching error other than Success stops initialization here. The hand is faulted
            // with that code, and the exception ends the method before any homing move.
            if (latchingError != ServiceResponseCode.Success)
            {
                _logger.LogInfo($"{Module.Name}, Setting state to fault due to latching error");
                Module.SetFault(latchingError);
                throw new ServiceResponseException("During initialization, assume the plate is in the hand to prevent dropping it inside the instrument", latchingError);
            }

            _logger.LogInfo($"Homing arm.");
            // The arm is homed before plate recovery. The full hand homing below runs only after
            // recovery returns Success.
            Module.HomeArm();
            _logger.LogInfo($"Homing arm finished.");

            _logger.LogInfo($"Recovering plate from hand.");
            var recoverPlateFromHandResult = RecoverPlateFromHand();
            _logger.LogInfo($"Recovering plate from hand finished. Result {recoverPlateFromHandResult}");

            if (recoverPlateFromHandResult != ServiceResponseCode.Success)
            {
                _logger.LogInfo($"{Module.Name}, Setting state to fault due to plate in hand recovery process failure");
                Module.SetFault(recoverPlateFromHandResult);
                throw new ServiceResponseException("During initialization, assume the plate is in the hand to prevent dropping it inside the instrument", recoverPlateFromHandResult);
            }

            _logger.LogInfo($"Homing hand.");
            Module.Home();
            _logger.LogInfo($"Homing hand finished.");

            _logger.LogInfo("End initializing ... " + Module.Name);
        }

        public void SetInitializationError()
        {
            Module.SetFault(ServiceResponseCode.HandNotInitialized);
        }

        public ServiceResponseCode ReturnAbandonedPlatesToStorage()
        {
            // Cast is lazy, so each entry is cast to IModuleWithPlate while the loop runs. An
            // entry that does not implement that interface throws InvalidCastException.
            var modulesWithPlate = _modulesWithPlate.Cast<IModuleWithPlate>();
            var returnResults = new List<ServiceResponseCode>();

            // Every module is tried even after an earlier one fails; the results are collected and
            // inspected afterwards.
            foreach (var module in modulesWithPlate)
            {
                returnResults.Add(ReturnPlateIfNeeded(() => module.HasPlate(), module));
            }

            // Returns the first failure in module order. If every result is Success, Find returns
            // default(ServiceResponseCode), the enum's zero value.
            var errorReturnResult = returnResults.Find(e => e != ServiceResponseCode.Success);
            return errorReturnResult;
        }

        public ServiceResponseCode ReturnPlatesToStorage()
        {
            // The hand is emptied first. If that fails, no plate in any other module is moved and
            // the hand's code is returned.
            var recoverPlateFromHandResult = RecoverPlateFromHand();
            if (recoverPlateFromHandResult != ServiceResponseCode.Success)
            {
                return recoverPlateFromHandResult;
            }

            return ReturnAbandonedPlatesToStorage();
        }

        private ServiceResponseCode RecoverPlateFromHand()
        {
            if (!Module.HasPlate())
            {
                return ServiceResponseCode.Success;
            }

            // All is true for an empty drawer array, so with no drawers the recovery is also
            // cancelled.
            if (_drawerModules.All(x => x.IsFaulted))
            {
                _logger.LogError($"{Module.Name}, All drawers are faulted");
                return ServiceResponseCode.PlateFromHandOperationCancelled;
            }

            // Unintended plate recovery, Lite Module doesn't have a PlateStorage module, so we do not need to reserve space in drawer.
            if (_instrumentSettings.Type == InstrumentType.Lite)
            {
                // On this instrument type the plate goes straight to slot 0 of the first drawer,
                // with no check of the free slot list. When the hand reports no plate here, the
                // remaining branch returns Success in both of its cases.
                if (Module.HasPlate())
                {
                    _logger.LogInfo($"{Module.Name}, Detected plate on hand, returning to drawer without slot status check.");
                    return ReturnPlateFromHand(new PlatePositionAtDrawer(_drawerModules.First(), 0));
                }

                _availableSlots ??= _availableSlotHelper.GetAllAvailableSlots();
                if (!_availableSlots.Any() || _drawerModules[0].Slots[0].IsPlatePresentInSlot)
                {
                    _logger.LogInfo($"{Module.Name}, Detected plate in drawer.");
                    return ServiceResponseCode.Success;
                }
                return ServiceResponseCode.Success;
            }


            // This list is shared and cached, so slots already used by earlier returns in this
            // instance are not offered again.
            _availableSlots ??= _availableSlotHelper.GetAllAvailableSlots();
            _logger.LogInfo($"{Module.Name}, Trying to recover plate on hand ( plate could be there )");
            // With no free slot the plate stays in the hand and DrawerSlotPositionInvalid is
            // returned, which PerformInitialization turns into a fault and an exception.
            if (!_availableSlots.Any())
            {
                _logger.LogInfo($"{Module.Name}, No empty slot on drawer!!!");
                return ServiceResponseCode.DrawerSlotPositionInvalid;
            }

            var firstEmptySlot = _availableSlots[0];
            // Plate presence is read before the move, so the slot is removed whenever a plate was
            // present, whether or not the move succeeded.
            var hasPlate = Module.HasPlate();
            var result = ReturnPlateFromHand(firstEmptySlot);
            if (hasPlate)
            {
                _availableSlots.RemoveAt(0);
            }
            return result;
        }

        private ServiceResponseCode ReturnPlateFromHand(PlatePositionAtDrawer platePositionAtDrawer)
        {
            // The destination must be a drawer; otherwise the cast throws InvalidCastException.
            Flash.Module.Drawer.IDrawerModule toDrawer = (Flash.Module.Drawer.IDrawerModule)platePositionAtDrawer.Module;
            // The task names the hand as the plate's source, carries an empty Uuid and receives
            // the command's outcome.
            MovePlateTask task = new MovePlateTask(new PlateInfo($"{Module.Name}", null, null, platePositionAtDrawer) { Uuid = string.Empty });

            // Wait blocks until the command finishes. An exception thrown by the command surfaces
            // wrapped in AggregateException rather than as a code.
            new RecoverPlateInHandCommand(Module, new PlatePosition(Module), platePositionAtDrawer, task, toDrawer, null, _thermoCyclerModules, _barcodeScannerModule, _barcodesTracker, _logger).RunAsync().Wait();

            // The result is the error code the command left on the task, not a return value.
            return task.ErrorCode;
        }

        private ServiceResponseCode ReturnPlateIfNeeded(NeedReturnPlate needReturnPlate, IModule from)
        {
            try
            {
                // Only a ServiceResponseException from the presence check becomes a returned code;
                // other exceptions propagate to the caller.
                if (!needReturnPlate())
                {
                    return ServiceResponseCode.Success;
                }
            }
            catch (ServiceResponseException e)
            {
                _logger.LogException(e.Message, e);
                return e.ResponseCode;
            }

            _logger.LogInfo($"Recovering plate from {from.Name} module");

            _availableSlots ??= _availableSlotHelper.GetAllAvailableSlots();
            if (!_availableSlots.Any())
            {
                // With no free slot, the error code of the first faulted drawer is returned. If no
                // drawer is faulted, DrawerSlotPositionInvalid is returned.
                var drawerThatIsTemporaryOutOfService = Array.Find(_drawerModules, dm => dm.IsFaulted);
                var error = drawerThatIsTemporaryOutOfService?.ErrorCode ?? ServiceResponseCode.DrawerSlotPositionInvalid;

                _logger.LogError($"Plate in {from.Name} module cannot be recovered because there is no eligible destination available ({error})");
                return error;
            }

            var firstEmptySlot = _availableSlots[0];

            // The hand is checked before the source, so a faulted hand's code wins. The slot
            // chosen above is not consumed on this path.
            var modulesInvolved = new IModule[] { Module, from };
            var faultedOne = Array.Find(modulesInvolved, e => e.IsFaulted);
            if (faultedOne != null)
            {
                _logger.LogError($"Plate in {from.Name} module cannot be recovered because required module is faulted ({faultedOne.Name}:{faultedOne.ErrorCode}).");
                return faultedOne.ErrorCode;
            }

            Flash.Module.Drawer.IDrawerModule toDrawer = (Flash.Module.Drawer.IDrawerModule)firstEmptySlot.Module;
            MovePlateTask task = new MovePlateTask(new PlateInfo(from.Name, null, null, firstEmptySlot) { Uuid = string.Empty })
            {
                // Set only when the plate comes from a primer roller module.
                IsAutomaticSealerUsed = from is IPrimerRollerModule,
            };

            new MovePlateCommand(Module, new PlatePosition(from), firstEmptySlot, task, toDrawer, null, _thermoCyclerModules, _barcodeScannerModule, _logger, _messageBus, _barcodesTracker)
                .RunAsync().Wait();

            // The slot is consumed after every attempted move, even one whose task reports an
            // error.
            _availableSlots.RemoveAt(0);

            return task.ErrorCode;
        }

        /// <summary>
        /// Signature of the presence check passed to ReturnPlateIfNeeded.
        /// </summary>
        private delegate bool NeedReturnPlate();
    }
}
