/*
 * Initializes drawer modules and their slots from latching errors kept in per-drawer cached
 * settings, marks every drawer faulted when initialization as a whole failed, and sets each slot's
 * HMI LED from plate presence and error state. The drawer array comes from the hardware info and
 * is exposed as Modules for callers that iterate it. Unlike the barcode scanner path, no fault is
 * cleared before a drawer is initialized.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.Drawer;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    using Flash.DataModel.Modules;
    using Flash.Storages.Cache.Abstractions.Extensions;

    public class DrawerInitializer : IDrawerInitializer
    {
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public DrawerInitializer(IHardwareInfo hardwareInfo, ICacheService cacheService, ICSWLogger logger)
        {
            _cacheService = cacheService;
            Modules = hardwareInfo.DrawerModules;

            _logger = logger;
        }

        public IDrawerModule[] Modules { get; }

        public void PerformInitialization(IDrawerModule drawer)
        {
            // Settings are looked up by drawer name, and only the first tuple item is used.
            var settings = _cacheService.GetDrawerModuleSettings(drawer.Name).Item1;
            var latchingError = (ServiceResponseCode)settings.LatchingError;

            _logger.LogInfo($"Start initializing ... {drawer.Name}, Id: {drawer.ID}, State before initialization - " +
                            $"LatchingError: {latchingError}, IsFaulted: {drawer.IsFaulted}, CurrentState: {drawer.CurrentState}.");

            drawer.Initialize();

            // The settings are re-read after Initialize, and this later value drives both the
            // drawer fault and the slot statuses.
            settings = _cacheService.GetDrawerModuleSettings(drawer.Name).Item1;
            latchingError = (ServiceResponseCode)settings.LatchingError;
            if (latchingError != ServiceResponseCode.None)
            {
                _logger.LogInfo($"{drawer.Name}, Setting state to fault due to latching error");
                drawer.SetFault(latchingError);
            }

            // The loop runs over the cached slot settings and indexes drawer.Slots with the same
            // index, so Slots must hold at least that many entries or the indexing throws.
            for (var i = 0; i < settings.SlotSettings.Count; i++)
            {
                var slotLatchingError = (ServiceResponseCode)settings.SlotSettings[i].LatchingError;
                _logger.LogInfo($"Checking slot {i} on {drawer.Name}, Id: {drawer.ID}, State: {slotLatchingError}");
                drawer.Slots[i].SetStatus(slotLatchingError);
            }

            // Slot statuses are applied even for a faulted drawer, but homing and the
            // end-of-initialization log are skipped when a latching error is stored.
            if (latchingError != ServiceResponseCode.None)
            {
                return;
            }

            drawer.Home();
            _logger.LogInfo($"End initializing ... {drawer.Name}, Id: {drawer.ID}");
        }

        /// <summary>
        /// Every drawer gets DrawerNotInitialized, whatever its own state.
        /// </summary>
        public void SetInitializationError()
        {
            foreach (var drawer in Modules)
            {
                drawer.SetFault(ServiceResponseCode.DrawerNotInitialized);
            }
        }

        /// <summary>
        /// For each slot: with no plate the LED shows Extracted; with a plate and a latching error
        /// it shows LatchingError; with a plate, no error and the drawer OpenedByService it shows
        /// MaintenanceMode; otherwise the LED is left unchanged.
        /// </summary>
        public void UpdateDrawerLight()
        {
            foreach (var drawer in Modules)
            {
                for (var slotIndex = 0; slotIndex < drawer.SlotCount; slotIndex++)
                {
                    var isPlateExist = drawer.IsPlateExist(slotIndex, out var latchingError);

                    if (!isPlateExist)
                    {
                        drawer.SetHmiLed(slotIndex, HmiLedEvent.Extracted);
                        continue;
                    }

                    // A latching error takes precedence over the maintenance state for the same
                    // slot.
                    if (latchingError != ServiceResponseCode.None)
                    {
                        drawer.SetHmiLed(slotIndex, HmiLedEvent.LatchingError);
                    }
                    else if (drawer.CurrentState == DrawerModuleState.OpenedByService)
                    {
                        drawer.SetHmiLed(slotIndex, HmiLedEvent.MaintenanceMode);
                    }
                }
            }
        }
    }
}
