using System.Collections.Generic;
using System.Linq;
using Flash.Configuration;
using Flash.DataModel.Profile;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Module.Thermocycler.FunctionalFeatures
{
    /// <summary>
    /// Before a step that heats (cools) the block by at least a setting's temperature delta, and holds at least its
    /// time delta, adds an overshoot (undershoot) step: the step's temperature plus (minus) the setting's temperature,
    /// held for its time at its ramp rate. Of the settings that apply, the one with the largest temperature delta is taken.
    /// </summary>
    public sealed class OverUndershootFunction : IOverUndershootFunction
    {
        private readonly ICacheService _cacheService;

        public OverUndershootFunction(ICacheService cacheService)
        {
            _cacheService = cacheService;
        }

        public float MinAmbientTemperature =>
            _cacheService.GetThermocyclerModuleSettings("Thermocycler0").Item1.CyclerSetting.MinAmbientTemperature;

        public IReadOnlyList<ThermocycleProfileCycling> GetCyclesWithOverUndershoot(IReadOnlyList<ThermocycleProfileCycling> cycles)
        {
            var settings = _cacheService.GetConfigCacheItem<OverUndershootSettings>(ConfigCacheKey.ThermocyclerOverUndershoot);
            var previous = MinAmbientTemperature;
            var result = new List<ThermocycleProfileCycling>();
            foreach (var cycling in cycles)
            {
                var steps = new List<ThermocycleProfileStep>();
                foreach (var step in cycling.CyclingSteps)
                {
                    var delta = step.Temperature - previous;
                    var over = settings.OvershootSteps.Where(s => delta >= s.OverTempDeltaThreshold && step.Duration >= s.OverTimeDeltaThreshold)
                        .OrderByDescending(s => s.OverTempDeltaThreshold).FirstOrDefault();
                    var under = settings.UndershootSteps.Where(s => -delta >= s.UnderTempDeltaThreshold && step.Duration >= s.UnderTimeDeltaThreshold)
                        .OrderByDescending(s => s.UnderTempDeltaThreshold).FirstOrDefault();
                    if (step.IsAllTemperaturesSame && over != null)
                    {
                        steps.Add(new ThermocycleProfileStep(step.Temperature + over.OverTemp, over.OverTime, over.OverRampRate) { OverUnderShoot = OverUnderShootEnum.Overshoot });
                    }
                    else if (step.IsAllTemperaturesSame && under != null)
                    {
                        steps.Add(new ThermocycleProfileStep(step.Temperature - under.UnderTemp, under.UnderTime, under.UnderRampRate) { OverUnderShoot = OverUnderShootEnum.Undershoot });
                    }

                    steps.Add(step);
                    previous = step.Temperature;
                }

                result.Add(new ThermocycleProfileCycling
                {
                    Index = cycling.Index, LastCycle = cycling.LastCycle, NumberOfCycles = cycling.NumberOfCycles, CyclingSteps = steps
                });
            }

            return result;
        }
    }
}
