/*
 * Assembles a PrimerRollerModule from its settings. Build creates the three Z-axis arms, passes
 * each through an ArmBuilder, and wraps the plate sensor in a DetectionSensor. It then hands them
 * to the module together with the injected statistics service, logger and cache. The
 * constructor-supplied logger and cache are shared by every part the builder creates.
 */
using Flash.Configuration;
using Flash.Driver;
using Flash.Module.Common;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Module.PrimerRoller;

public class PrimerRollerModuleBuilder : ModuleBuilder<PrimerRollerModule, PrimerRollerModuleSettings>
{
    private readonly Talbetra.Flash.Common.Logger.ICSWLogger _logger;
    private readonly ICacheService _cacheService;
    private readonly Flash.Features.Business.HardwareStatistics.Abstractions.IPrimerRollerStatisticsService _statisticsService;

    public PrimerRollerModuleBuilder(PrimerRollerModuleSettings settings,
        ITeldedexDependenciesProvider dependenciesProvider,
        Talbetra.Flash.Common.Logger.ICSWLogger logger, ICacheService cacheService,
        Flash.Features.Business.HardwareStatistics.Abstractions.IPrimerRollerStatisticsService statisticsService) : base(settings, dependenciesProvider)
    {
        _logger = logger;
        _cacheService = cacheService;
        _statisticsService = statisticsService;
    }

    protected override PrimerRollerModule Build(PrimerRollerModuleSettings moduleSetting)
    {
        // Despite the Setting suffix, these variables hold arm objects, and the fill arm is made
        // from PlungerSetting. Axis1DMultiTargetArm takes the axis before the logger, while the
        // other two constructors take it after.
        var fillArmSetting = new Talbetra.Flash.Driver.Arm.Axis1DMultiTargetArm(moduleSetting.PlungerSetting, Talbetra.Flash.Driver.Arm.ArmAxes.Z, _logger);
        var rollerArmSetting = new Flash.Driver.TwoStateArm.Axis1DTwoStateArm(moduleSetting.RollerSetting, _logger, Talbetra.Flash.Driver.Arm.ArmAxes.Z);
        var pressureArmSetting = new Flash.Driver.PressureArm.Axis1DPressureArm(moduleSetting.PressureArmSetting, _logger, Talbetra.Flash.Driver.Arm.ArmAxes.Z);

        // Each arm goes through ArmBuilder.Build with its own AxisSetting before the module is
        // constructed, so the module only receives arms that have passed this step.
        var actuatorBuilder = new Flash.Driver.ArmBuilder(DependenciesProvider, _cacheService, _logger);
        actuatorBuilder.Build(fillArmSetting, moduleSetting.PlungerSetting.AxisSetting);
        actuatorBuilder.Build(rollerArmSetting, moduleSetting.RollerSetting.AxisSetting);
        actuatorBuilder.Build(pressureArmSetting, moduleSetting.PressureArmSetting.AxisSetting);

        var sensorFac = new Flash.Driver.Sensor.SensorFactory(DependenciesProvider, _logger);
        var detectionSensor = new Talbetra.Flash.Driver.Sensor.DetectionSensor(sensorFac.Create(moduleSetting.PlateSensor), _logger);


        // The module ID is read from the same settings that configured the arms.
        return new PrimerRollerModule(moduleSetting.ModuleID, fillArmSetting, rollerArmSetting, pressureArmSetting, detectionSensor,
            _statisticsService, _logger, _cacheService);
    }
}
