/*
 * Assembles a HandModule from its settings: it creates the three-axis hand arm and the one-axis
 * gripper arm, passes each with its own axis setting through one shared ArmBuilder, and builds the
 * plate-detection and teaching sensors through a SensorFactory, each wrapped in a DetectionSensor.
 * The logger, cache service, clock and memory cache are kept from the constructor so they can be
 * handed on to the module and its parts. The base ModuleBuilder supplies DependenciesProvider and
 * calls Build with the settings.
 */
using Flash.Module.Common;
using Flash.Configuration;
using Flash.Driver;
using Flash.Driver.Sensor;
using Flash.Driver.TwoStateArm;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Microsoft.Extensions.Caching.Memory;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;

namespace Flash.Module.Hand
{
    public class HandModuleBuilder : ModuleBuilder<HandModule, HandModuleSettings>
    {
        /// <summary>
        /// Passed unchanged to each HandModule this builder creates; it defaults to true when the
        /// constructor argument is omitted.
        /// </summary>
        private readonly bool _enableAdvancedHoming;

        private readonly ICSWLogger _logger;
        private readonly ICacheService  _cacheService;
        private readonly ISystemClock _systemClock;
        private readonly IMemoryCache _memoryCache;

        public HandModuleBuilder(
            HandModuleSettings handModuleSettings,
            ITeldedexDependenciesProvider dependenciesProvider,
            ICSWLogger logger,
            ICacheService cacheService,
            ISystemClock systemClock,
            IMemoryCache memoryCache,
            bool enableAdvancedHoming = true)
            : base(handModuleSettings, dependenciesProvider)
        {
            _logger = logger;
            _cacheService = cacheService;
            _enableAdvancedHoming = enableAdvancedHoming;
            _systemClock = systemClock;
            _memoryCache = memoryCache;
        }

        protected override HandModule Build(HandModuleSettings setting)
        {
            Axis3DArm handArm = new Axis3DArm(setting.ArmSetting, _logger);
            Axis1DTwoStateArm gripperArm = new Axis1DTwoStateArm(setting.GripperSetting, _logger, ArmAxes.Gripper);

            // The arms are created first and then run through ArmBuilder, so both reach the
            // HandModule only after Build has been called on them with their axis settings.
            var armBuilder = new ArmBuilder(DependenciesProvider, _cacheService, _logger);
            armBuilder.Build(handArm, setting.ArmSetting.AxisSetting);
            armBuilder.Build(gripperArm, setting.GripperSetting.AxisSetting);

            var sensorFactory = new SensorFactory(DependenciesProvider, _logger);
            // Each sensor settings entry is turned into a raw sensor by the factory and then
            // wrapped, so the module receives DetectionSensor objects.
            DetectionSensor plateDetectionSensor = new DetectionSensor(sensorFactory.Create(setting.PlateSensor), _logger);
            DetectionSensor teachingSensor = new DetectionSensor(sensorFactory.Create(setting.TeachingSensor), _logger);

            return new HandModule(setting.ModuleID, handArm, gripperArm, plateDetectionSensor, teachingSensor, setting,
                _enableAdvancedHoming, _logger, _cacheService, _systemClock, _memoryCache);
        }
    }
}
