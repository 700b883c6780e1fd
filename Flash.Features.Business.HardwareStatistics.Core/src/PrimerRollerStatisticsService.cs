using Flash.Configuration;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HardwareStatistics.Core;

public class PrimerRollerStatisticsService : ModuleStatisticsService<PrimerRollerModuleSettings, PrimerRollerStatistic>,
    IPrimerRollerStatisticsService
{
    public PrimerRollerStatisticsService(ICacheService cacheService, IConfigFileSaver configFileSaver, ISystemClock systemClock,
        ICSWLogger logger)
        : base(cacheService, configFileSaver, ConfigCacheKey.PrimerRoller, systemClock, logger)
    {
    }

    public void UpdateUpTime(long seconds) => Update(s => s.UpTime += seconds);

    protected override PrimerRollerStatistic GetStatistic(PrimerRollerModuleSettings settings) => settings.HardwareStatistic;
}
