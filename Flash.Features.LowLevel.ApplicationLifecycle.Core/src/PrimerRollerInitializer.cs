using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.PrimerRoller;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    public class PrimerRollerInitializer : IPrimerRollerInitializer
    {
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public PrimerRollerInitializer(IHardwareInfo hardwareInfo, ICacheService cacheService, ICSWLogger logger)
        {
            _cacheService = cacheService;
            Module = hardwareInfo.PrimerRollerModule;
            _logger = logger;
        }

        public IPrimerRollerModule Module { get; }

        public void PerformInitialization()
        {
            var latchingError = (ServiceResponseCode)_cacheService.GetPrimerRollerModuleSettings().LatchingError;

            _logger.LogInfo($"Start initializing ... {Module.Name}, State before initialization - LatchingError: {latchingError}, IsFaulted: {Module.IsFaulted}, CurrentState: {Module.CurrentState}.");
            Module.Initialize();

            latchingError = (ServiceResponseCode)_cacheService.GetPrimerRollerModuleSettings().LatchingError;
            if (latchingError != ServiceResponseCode.None)
            {
                _logger.LogInfo($"{Module.Name}, Setting state to fault due to latching error");
                Module.SetFault(latchingError);
                return;
            }

            Module.Home();
            _logger.LogInfo($"End initializing ... {Module.Name}");
        }

        public void SetInitializationError()
        {
            Module.SetFault(ServiceResponseCode.ModuleInitializationFailed);
        }
    }
}
