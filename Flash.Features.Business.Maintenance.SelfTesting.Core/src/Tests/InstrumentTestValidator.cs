/*
 * Checks whether the instrument is in a state that allows a test to start, as a fluent chain. Each
 * Validate method runs only while Value is still Ok, stores the first failing code and logs why,
 * and returns the same instance. Callers therefore pick the checks and their order and read Value
 * at the end. After a failure, later checks in the chain are skipped, so the reported code and log
 * come from the first check that failed.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests
{
    internal sealed partial class InstrumentTestValidator
    {
        private readonly ICSWLogger _logger;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IHandModule _handModule;
        private readonly IImagerModule _imagerModule;
        private readonly IPrimerRollerModule _primerRollerModule;
        private readonly IDrawerModule[] _drawerModules;
        private readonly ITCModule[] _thermoCyclerModules;

        public InstrumentTestValidator(ICSWLogger logger, IHardwareInfo hardwareInfo)
        {
            _logger = logger;
            _hardwareInfo = hardwareInfo;
            // Starts at Ok so that the first validation in a chain always runs.
            Value = ServiceResponseCode.Ok;

            _handModule = hardwareInfo.HandModule;
            _primerRollerModule = hardwareInfo.PrimerRollerModule;
            _thermoCyclerModules = hardwareInfo.ThermoCyclerModules;
            _imagerModule = hardwareInfo.ImagerModule;
            _drawerModules = hardwareInfo.DrawerModules;
        }

        public ServiceResponseCode Value { get; private set; }

        public InstrumentTestValidator ValidateModulesIdle()
        {
            if (Value == ServiceResponseCode.Ok)
            {
                Value = IsAllModulesIdle();
                if (Value != ServiceResponseCode.Ok)
                {
                    _logger.LogDebug("Self Test request rejected, another one is running.");
                }
            }

            return this;
        }

        public InstrumentTestValidator ValidateNoPlateElsewhere()
        {
            if (Value == ServiceResponseCode.Ok)
            {
                // The module-plate check runs first; slot occupancy is examined only when it
                // passes.
                Value = IsNoPlateOtherThanTray();
                if (Value != ServiceResponseCode.Ok)
                {
                    _logger.LogDebug("Self Test request rejected, required module has plate.");
                }
                else
                {
                    Value = IsPlateAtOtherSlot();

                    if (Value != ServiceResponseCode.Ok)
                    {
                        _logger.LogDebug("Self Test request rejected, plate preset on other slot.");
                    }
                }
            }

            return this;
        }

        public InstrumentTestValidator ValidateNoRunningTask()
        {
            if (Value == ServiceResponseCode.Ok)
            {
                // A module counts as busy only when it is booked and its BookedBy is non-null;
                // each such module and its owner are listed in the warning.
                var busyModules = _hardwareInfo.GetAllModules().Where(m => m.Booked && m.BookedBy != null).ToList();
                if (busyModules.Any())
                {
                    _logger.LogWarn($"Instrument test request rejected, other commands in progress: {string.Join(", ", busyModules.Select(m => $"{m.Name} booked by {m.BookedBy}"))}.");
                    Value = ServiceResponseCode.RejectedBecauseRunningTask;
                }
            }

            return this;
        }

        public InstrumentTestValidator ValidatePlateAtFirstSlot()
        {
            if (Value == ServiceResponseCode.Ok)
            {
                Value = IsPlateAtFirstSlot();
                if (Value != ServiceResponseCode.Ok)
                {
                    _logger.LogDebug("Self Test request rejected, plate should present on slot 1.");
                }
            }

            return this;
        }

        internal ServiceResponseCode IsAllModulesIdle()
        {
            // The hand is judged by Free and every other module by Booked; any single drawer or
            // thermocycler being booked is enough to reject.
            return _handModule.Free 
                   && !_primerRollerModule.Booked
                   && !_imagerModule.Booked
                   && !Array.Exists(_drawerModules, drawer => drawer.Booked)
                   && !Array.Exists(_thermoCyclerModules, tc => tc.Booked)
                ? ServiceResponseCode.Ok
                : ServiceResponseCode.RejectedBecauseRunningTask;
        }

        internal ServiceResponseCode IsPlateAtOtherSlot()
        {
            // slot starts at 1 only for drawer 0, which skips the first slot of the first drawer,
            // the slot ValidatePlateAtFirstSlot expects to be occupied. The reset to 0 makes later
            // drawers scan from their first slot. With two drawers of three slots each, the
            // checked positions are (0,1), (0,2), (1,0), (1,1), (1,2).
            for (int drawer = 0, slot = 1; drawer < _drawerModules.Length; drawer++)
            {
                for (; slot < _drawerModules[drawer].SlotCount; slot++)
                {
                    bool isPlateOnSlotExists = _drawerModules[drawer].IsPlateExist(slot, out _);
                    if (isPlateOnSlotExists)
                    {
                        return ServiceResponseCode.RejectedBecauseRunningTask;
                    }
                }

                slot = 0;
            }

            return ServiceResponseCode.Ok;
        }

        private ServiceResponseCode IsPlateAtFirstSlot()
        {
            // Looks only at slot 0 of the first drawer in the array.
            bool isPlateOnFirstSlotExists = _drawerModules[0].IsPlateExist(0, out _);
            return isPlateOnFirstSlotExists ? ServiceResponseCode.Ok : ServiceResponseCode.RejectedBecauseRunningTask;
        }

        private ServiceResponseCode IsModuleHasNoPlate(HasPlate hasPlate)
        {
            // A non-Ok code from the probe is returned as is; otherwise a plate being present maps
            // to RejectedBecauseRunningTask and no plate maps to Ok.
            bool? moduleHasPlate = hasPlate.Invoke(out ServiceResponseCode code);
            if (code != ServiceResponseCode.Ok)
            {
                return code;
            }

            return moduleHasPlate.Value ? ServiceResponseCode.RejectedBecauseRunningTask : ServiceResponseCode.Ok;
        }

        /// <summary>
        /// Matches probes such as the hand's HasPlate, which report a nullable result plus a
        /// response code.
        /// </summary>
        private delegate bool? HasPlate(out ServiceResponseCode code);
    }
}
