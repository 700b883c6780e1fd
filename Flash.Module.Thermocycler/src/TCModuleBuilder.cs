using System;
using System.Linq;
using Flash.Configuration;
using Flash.Configuration.Sequence;
using Flash.Driver;
using Flash.Driver.Sensor;
using Flash.Driver.ThermoController;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Module.Common;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;

namespace Flash.Module.Thermocycler
{
    /// <summary>
    /// Builds a thermocycler module from its settings: the clamper arm, the thermo controller and the plate sensor.
    /// </summary>
    public class TCModuleBuilder : ModuleBuilder<TCModule, TCModuleSettings>
    {
        private readonly IThermocyclerStatisticsService _statisticsService;
        private readonly IOverUndershootFunction _overUndershootFunction;
        private readonly ICacheService _cacheService;
        private readonly IDelayer _delayer;
        private readonly ICSWLogger _logger;

        public TCModuleBuilder(TCModuleSettings settings, ITeldedexDependenciesProvider dependenciesProvider,
            IThermocyclerStatisticsService statisticsService, IOverUndershootFunction overUndershootFunction,
            ICacheService cacheService, IDelayer delayer, ICSWLogger logger) : base(settings, dependenciesProvider)
        {
            _statisticsService = statisticsService;
            _overUndershootFunction = overUndershootFunction;
            _cacheService = cacheService;
            _delayer = delayer;
            _logger = logger;
        }

        protected override TCModule Build(TCModuleSettings setting)
        {
            var clamperArm = new Axis1DArm(setting.ClamperSetting, _logger);
            new ArmBuilder(DependenciesProvider, _cacheService, _logger).Build(clamperArm, setting.ClamperSetting.AxisSetting);

            var thermoController = new ThermoControllerFactory(DependenciesProvider, _logger).Create(setting.CyclerSetting);
            var plateSensor = new DetectionSensor(new SensorFactory(DependenciesProvider, _logger).Create(setting.PlateSensor), _logger);

            return new TCModule(setting.ModuleID, clamperArm, thermoController, plateSensor, _overUndershootFunction,
                GetMaxUnclampIterations(), _statisticsService, _delayer, _logger, _cacheService);
        }

        /// <summary>
        /// One unclamp attempt per wait period of the unclamp sequence (at least one).
        /// </summary>
        private int GetMaxUnclampIterations()
        {
            var unclamp = _cacheService.GetSequenceCacheItem<ModuleSequence>(SequenceCacheKey.CyclerSequencesUnClamp);
            var periods = unclamp?.Sequences?.OfType<SequenceIterativeWait>().Select(s => s.Periods?.Count ?? 0) ?? Enumerable.Empty<int>();
            return Math.Max(1, periods.DefaultIfEmpty(0).Max());
        }
    }
}
