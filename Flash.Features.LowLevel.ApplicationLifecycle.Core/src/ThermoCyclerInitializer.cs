using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.ApplicationLifecycle.Core
{
    public class ThermoCyclerInitializer : IThermoCyclerInitializer
    {
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public ThermoCyclerInitializer(IHardwareInfo hardwareInfo, ICacheService cacheService, ICSWLogger logger)
        {
            _cacheService = cacheService;
            Modules = hardwareInfo.ThermoCyclerModules;
            _logger = logger;
        }

        public ITCModule[] Modules { get; }

        public void PerformInitialization(ITCModule thermoCycler)
        {
            var settings = _cacheService.GetThermocyclerModuleSettings(thermoCycler.Name).Item1;
            var latchingError = (ServiceResponseCode)settings.LatchingError;

            _logger.LogInfo($"Start initializing ... {thermoCycler.Name}, State before initialization - " +
                            $"LatchingError: {latchingError}, IsFaulted: {thermoCycler.IsFaulted}, CurrentState: {thermoCycler.CurrentState}.");

            thermoCycler.Initialize();

            settings = _cacheService.GetThermocyclerModuleSettings(thermoCycler.Name).Item1;
            latchingError = (ServiceResponseCode)settings.LatchingError;
            if (latchingError != ServiceResponseCode.None)
            {
                _logger.LogInfo($"{thermoCycler.Name}, Setting state to fault due to latching error");
                thermoCycler.SetFault(latchingError);
                return;
            }

            _logger.LogInfo($"End initializing ... {thermoCycler.Name}");
        }

        public void SetInitializationError()
        {
            foreach (var thermoCycler in Modules)
            {
                thermoCycler.SetFault(ServiceResponseCode.ThermoCyclerModuleNotInitializedException);
            }
        }
    }
}
