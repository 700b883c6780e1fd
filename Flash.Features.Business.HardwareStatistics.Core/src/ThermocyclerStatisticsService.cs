using Flash.Configuration;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HardwareStatistics.Core;

/// <summary>
/// Statistic of one thermocycler (<c>Thermocycler0</c> or <c>Thermocycler1</c>).
/// </summary>
public class ThermocyclerStatisticsService : ModuleStatisticsService<TCModuleSettings, ThermocyclerStatistic>,
    IThermocyclerStatisticsService
{
    public ThermocyclerStatisticsService(ConfigCacheKey thermocyclerKey, ICacheService cacheService,
        IConfigFileSaver configFileSaver, ISystemClock systemClock, ICSWLogger logger)
        : base(cacheService, configFileSaver, thermocyclerKey, systemClock, logger)
    {
    }

    public void IncrementStickyPlateSituationsCount() => Update(s => s.StickyPlateSituationsCount++);

    public void UpdateControllerUpTime(uint cyclerDutyMinutes) => Update(s => s.ControllerUpTime = cyclerDutyMinutes);

    public void UpdateTotalDutyMinutes(uint cyclerDutyMinutes) => Update(s => s.TotalDutyMinutes = cyclerDutyMinutes);

    protected override ThermocyclerStatistic GetStatistic(TCModuleSettings settings) => settings.HardwareStatistic;
}
