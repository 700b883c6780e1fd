/*
 * Initializes the barcode scanner module and reconciles it with the latching error stored in its
 * cached settings. Before Initialize, a fault is cleared if either the cached latching error or
 * the module's own fault flag is set. After Initialize, the cache is read again, and any latching
 * error still stored puts the module back into fault with that code. As a result, a stored error
 * outlives a restart, while a cleared one lets the scanner come up normally.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    using Flash.Storages.Cache.Abstractions.Extensions;
    using Module.BarcodeScanner.Abstractions;

    public class BarcodeScannerInitializer : IBarcodeScannerInitializer
    {
        private readonly IBarcodeScannerModule _barcodeScannerModule;
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public BarcodeScannerInitializer(IHardwareInfo hardwareInfo, ICSWLogger logger, ICacheService cacheService)
        {
            _cacheService = cacheService;
            _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;

            _logger = logger;
        }

        public void PerformInitialization()
        {
            var settings = _cacheService.GetBarcodeScannerModuleSettings();
            // The stored value is cast to ServiceResponseCode; None means no latching error.
            var latchingError = (ServiceResponseCode)settings.LatchingError;

            _logger.LogInfo($"Start initializing ... {_barcodeScannerModule.Name}, State before initialization - " +
                            $"LatchingError: {latchingError}, IsFaulted: {_barcodeScannerModule.IsFaulted}, CurrentState: {_barcodeScannerModule.CurrentState}.");

            if (latchingError != ServiceResponseCode.None || _barcodeScannerModule.IsFaulted)
            {
                _barcodeScannerModule.ClearFault();
                _logger.LogInfo($"{_barcodeScannerModule.Name}, Fault cleared.");
            }

            _barcodeScannerModule.Initialize();

            // The settings are re-read so the post-initialize check uses the cache's current value
            // instead of the one read before Initialize.
            settings = _cacheService.GetBarcodeScannerModuleSettings();
            latchingError = (ServiceResponseCode)settings.LatchingError;
            if (latchingError != ServiceResponseCode.None)
            {
                _logger.LogInfo($"{_barcodeScannerModule.Name}, Setting state to fault due to latching error");
                _barcodeScannerModule.SetFault(latchingError);
            }

            _logger.LogInfo($"End initializing ... {_barcodeScannerModule.Name}");
        }
    }
}
