using Flash.Configuration;
using Flash.DataModel.Profile;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HardwareStatistics.Core;

public class ImagerStatisticsService : ModuleStatisticsService<ImagerModuleSettings, ImagerStatistic>, IImagerStatisticsService
{
    public ImagerStatisticsService(ICacheService cacheService, IConfigFileSaver configFileSaver, ISystemClock systemClock,
        ICSWLogger logger)
        : base(cacheService, configFileSaver, ConfigCacheKey.Imager, systemClock, logger)
    {
    }

    public void IncrementFilterUsage(OpticalFilter ledFilter, OpticalFilter cameraFilter) =>
        Update(s =>
        {
            var key = $"{ledFilter}/{cameraFilter}";
            s.FilterUsage.TryGetValue(key, out var count);
            s.FilterUsage[key] = count + 1;
        });

    public void IncrementOnOffLedCycle() => Update(s => s.LedOnOffCycles++);

    public void UpdateLedUpTime() => Update(s => s.LedUpTime++);

    protected override ImagerStatistic GetStatistic(ImagerModuleSettings settings) => settings.HardwareStatistic;
}
