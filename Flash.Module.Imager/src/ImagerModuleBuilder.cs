/*
 * Builds an ImagerModule by creating and wiring its hardware parts: the filter wheel arm, the
 * illuminator, the camera and the EEPROM memory, plus the services that read calibration data from
 * that memory. The settings object handed to the base constructor comes from the cache service.
 * Build receives a settings object and reads each part's configuration from it. The module then
 * receives the same cache service, logger, statistics service and delayer that the builder was
 * given.
 */
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel.Profile;
using Flash.Driver;
using Flash.Driver.Illuminator;
using Flash.Driver.Memory;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Module.Common;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Flash.Utils.Time;

namespace Flash.Module.Imager;

public class ImagerModuleBuilder : ModuleBuilder<ImagerModule, ImagerModuleSettings>
{
    private readonly ISystemInformationProvider _systemInformationProvider;
    private readonly IImagerStatisticsService _imagerStatisticService;
    private readonly ICameraFactory _cameraFactory;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;
    private readonly IDelayer _delayer;

    public ImagerModuleBuilder(
        ISystemInformationProvider systemInformationProvider,
        ITeldedexDependenciesProvider dependenciesProvider, 
        IImagerStatisticsService imagerStatisticService,
        ICameraFactory cameraFactory,
        ICacheService cacheService,
        ICSWLogger logger,
        IDelayer delayer) :
        base(cacheService.GetImagerModuleSettings(), dependenciesProvider)
    {
        _systemInformationProvider = systemInformationProvider;
        _imagerStatisticService = imagerStatisticService;
        _cameraFactory = cameraFactory;
        _cacheService = cacheService;
        _logger = logger;
        _delayer = delayer;
    }

    protected override ImagerModule Build(ImagerModuleSettings moduleSettings)
    {
        // The filter wheel arm is created from its own settings and then passed to
        // ArmBuilder.Build with its axis settings. The module therefore receives the arm instance
        // that the builder configured.
        var fwArmBuilder = new ArmBuilder(DependenciesProvider, _cacheService, _logger);
        var filterWheelArm = new Rotating2DArm(moduleSettings.FilterWheelSetting, _logger);
        fwArmBuilder.Build(filterWheelArm, moduleSettings.FilterWheelSetting.AxisSetting);

        var ledFactory = new IlluminatorFactory(DependenciesProvider, _logger, _imagerStatisticService);
        var illuminationLight = ledFactory.Create(moduleSettings.IlluminationSetting, _delayer);

        var camera = _cameraFactory.Create(moduleSettings.CameraSetting);

        // A single EEPROM memory instance is shared by the autofocus compensation service and the
        // LED power service, so both read the same module memory.
        var eepromMemory = EepromMemoryFactory.Create(moduleSettings.EEPROMSetting, DependenciesProvider, _logger);
        var afCompensationService = new AfCompensationService(eepromMemory);

        var ledPowerService = new LedPowerService(eepromMemory, _cacheService, _logger);
        // Neither constructor reads the EEPROM. The LED power service reads it lazily, on first
        // access to one of its properties.
        var ledPowerSelector = new LedPowerSelector(_cacheService, ledPowerService, _logger);

        return new ImagerModule(
            moduleSettings.ModuleID, camera, filterWheelArm, illuminationLight, afCompensationService,
            _cacheService, _logger, _imagerStatisticService, _systemInformationProvider, ledPowerSelector, _delayer);
    }
}
