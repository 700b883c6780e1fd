/*
 * Brings the imager module up at startup. It logs the cached latching error, initializes the
 * module, reads the latching error again, and homes the module only when that value is Success. A
 * latching error faults the module and returns without throwing, so the caller sees no exception.
 */
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.Imager;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.HardwareInfo.Abstractions;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    public class ImagerInitializer : IImagerInitializer
    {
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public ImagerInitializer(IHardwareInfo hardwareInfo, ICSWLogger logger, ICacheService cacheService)
        {
            _cacheService = cacheService;
            Module = hardwareInfo.ImagerModule;
            _logger = logger;
        }

        public IImagerModule Module { get; }

        public void PerformInitialization()
        {
            var imagerModuleSettings = _cacheService.GetImagerModuleSettings();
            var latchingError = (ServiceResponseCode)imagerModuleSettings.LatchingError;

            _logger.LogInfo($"Start initializing ... {Module.Name}, State before initialization - LatchingError: {latchingError}, IsFaulted: {Module.IsFaulted}, CurrentState: {Module.CurrentState}.");
            Module.Initialize();

            // Read again after Initialize, so the decision uses the value cached once
            // initialization has run.
            imagerModuleSettings = _cacheService.GetImagerModuleSettings();
            latchingError = (ServiceResponseCode)imagerModuleSettings.LatchingError;

            if (latchingError != ServiceResponseCode.Success)
            {
                _logger.LogInfo($"{Module.Name}, Setting state to fault due to latching error");
                Module.SetFault(latchingError);
                // Returning here leaves the module faulted and not homed, and no exception reaches
                // the caller.
                return;
            }

            Module.Home();
            _logger.LogInfo($"End initializing ... {Module.Name}");
        }

        public void SetInitializationError()
        {
            Module.SetFault(ServiceResponseCode.ImagerNotInitialized);
        }
    }
}
