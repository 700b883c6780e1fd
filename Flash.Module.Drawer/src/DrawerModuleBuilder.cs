/*
 * Builds a DrawerModule from its settings. It validates the single-axis arm configuration, builds
 * the arm through ArmBuilder and keeps its base actuator for GetMotor. It then checks that the
 * slot keys exactly cover 0 to numberOfSlots-1 by count, uniqueness and range. For each slot it
 * creates an LED, a plate ToF sensor with the module's threshold, and a sealing sensor, and wraps
 * them in a DrawerSlot. The finished slots, the HMI LED event colours and the shared status object
 * go into the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Configuration;
using Flash.Driver;
using Flash.Driver.Illuminator;
using Flash.Driver.Sensor;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Module.Common;
using Flash.Module.Drawer.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Illuminator;
using Talbetra.Flash.Driver.TwoStateActuator;

namespace Flash.Module.Drawer
{
    public class DrawerModuleBuilder : ModuleBuilder<DrawerModule, DrawerModuleSettings>
    {
        private readonly DrawerSlotsStatus _drawerSlotsStatuses;
        private readonly IConfigFileSaver _configFileSaver;
        private readonly IDelayer _delayer;
        private readonly ICSWLogger _logger;
        private readonly ICacheService _cacheService;
        private readonly IluminatorConfigJson _iluminatorConfig;
        private readonly int _numberOfSlots;
        /// <summary>
        /// Stays null until Build runs; it then holds the first two-state actuator of the built
        /// arm.
        /// </summary>
        private ITwoStateActuator<bool>? _baseActuator;

        public DrawerModuleBuilder(DrawerModuleSettings drawerModuleSettings, DrawerSlotsStatus drawerSlotsStatuses,
            ITeldedexDependenciesProvider dependenciesProvider, int numberOfSlots, IluminatorConfigJson iluminatorConfig,
            ICacheService cacheService, ICSWLogger logger, IConfigFileSaver configFileSaver,
            IDelayer delayer) : base(drawerModuleSettings, dependenciesProvider)
        {
            _numberOfSlots = numberOfSlots;
            _iluminatorConfig = iluminatorConfig;
            _cacheService = cacheService;
            _logger = logger;
            _configFileSaver = configFileSaver;
            _delayer = delayer;
            _drawerSlotsStatuses = drawerSlotsStatuses;
        }

        protected override DrawerModule Build(DrawerModuleSettings moduleSettings)
        {
            ValidateSetting(moduleSettings);
            var moduleId = moduleSettings.ModuleID;

            // Drawer arm creation
            var drawerArm = new Axis1DTwoStateArm(moduleSettings.ArmSetting, _logger);
            var armBuilder = new ArmBuilder(DependenciesProvider, _cacheService, _logger);
            armBuilder.Build(drawerArm, moduleSettings.ArmSetting.AxisSetting);
            // Takes the first two-state actuator; ValidateSetting has already required exactly one
            // axis.
            _baseActuator = drawerArm.TwoStateActuators.First().Value.BaseActuator;
            
            // Plate presence sensors creation
            var slotKeys = moduleSettings.SlotSettings.Keys;
            // The three checks together require exactly _numberOfSlots keys, each distinct and
            // below _numberOfSlots. Example: with 3 slots, keys {0,1,3} pass the count and
            // duplicate checks but fail the range check.
            if (slotKeys.Count != _numberOfSlots)
            {
                throw new InvalidOperationException("Number of sensors doesn't match available slots " +
                    $"(actual: {slotKeys.Count}, expected: {_numberOfSlots})");
            }
            if (slotKeys.Distinct().Count() != _numberOfSlots)
            {
                throw new InvalidOperationException("Duplicate sensor's slot index are not allowed");
            }
            if (slotKeys.Any(slot => slot >= _numberOfSlots))
            {
                throw new InvalidOperationException("Sensor's slot index is out of range");
            }
            
            var factory = new SensorFactory(DependenciesProvider, _logger);
            var sealingSensorFactory = new SensorFactory(DependenciesProvider, _logger);
            var iluminatorFactory = new IlluminatorFactory(DependenciesProvider, _logger, null);
            var slots = new List<IDrawerSlot>();
            foreach (var item in moduleSettings.SlotSettings)
            {
                var slotIndex = item.Key;
                var setting = item.Value;

                var led = iluminatorFactory.Create(setting.HmiLed, _delayer);
                var plateSensor = factory.Create(setting.PlateSensor);
                var plateSealingSensor = sealingSensorFactory.Create(setting.PlateSealingSensor);
                // Only the plate sensor takes the ToF threshold; the sealing sensor below uses the
                // overload without one.
                var sensor = new DrawerSlotSensor(plateSensor, slotIndex, moduleSettings.ToFThreshold, _logger);
                var sealingSensor = new DrawerSlotSensor(plateSealingSensor, slotIndex, _logger);
                var drawerLedIndicator = new DrawerLEDIndicator(led, slotIndex);
                // The slot index from the settings key, not the loop position, identifies the slot
                // in its sensors, LED and DrawerSlot.
                var slot = new DrawerSlot(moduleId, slotIndex, sensor, sealingSensor, drawerLedIndicator, _logger);
                slots.Add(slot);
            }

            // The LED event colours come from the illuminator config, not from the module
            // settings.
            var module = new DrawerModule(moduleId, drawerArm, slots, _iluminatorConfig.HmiLedEvents, _drawerSlotsStatuses,
                _logger, _configFileSaver);

            return module;
        }

        /// <summary>
        /// Returns null when called before Build.
        /// </summary>
        public ITwoStateActuator<bool>? GetMotor() => _baseActuator;

        /// <summary>
        /// Requires exactly one arm axis, and press and push event flags that differ, so the two
        /// HMI events can be told apart.
        /// </summary>
        private void ValidateSetting(DrawerModuleSettings setting)
        {
            if (setting.ArmSetting.AxisSetting.Count == 0)
                throw new ArgumentException("drawer axis settings cannot be empty", nameof(setting.ArmSetting.AxisSetting));
            if (setting.ArmSetting.AxisSetting.Count > 1)
                throw new ArgumentException("drawer axis setting cannot contains more than 1-axis", nameof(setting.ArmSetting.AxisSetting));

            TsActuatorSetting driverDrawerAxisSetting = setting.ArmSetting.AxisSetting.First().Value;
            if (driverDrawerAxisSetting.HmiPressEventFlag == driverDrawerAxisSetting.HmiPushEventFlag)
                throw new ArgumentException("HmiPushEventFlag cannot have the same value as HmiPressEventFlag");
        }

    }
}
