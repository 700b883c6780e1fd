using System;
using Flash.Common.Configuration;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HardwareStatistics.Core;

/// <summary>
/// Counts a module's usage in the <c>HardwareStatistic</c> of its cached settings and writes them back
/// to the settings file (only the partial part of the settings).
/// </summary>
public abstract class ModuleStatisticsService<TSettings, TStatistic> : IModulesStatistics
    where TSettings : ModuleConfigJson<TSettings>, new()
    where TStatistic : ModuleStatistic
{
    private readonly ICacheService _cacheService;
    private readonly IConfigFileSaver _configFileSaver;
    private readonly ConfigCacheKey _configCacheKey;
    private readonly ISystemClock _systemClock;
    protected readonly ICSWLogger _logger;
    private readonly object _syncRoot = new object();

    protected ModuleStatisticsService(ICacheService cacheService, IConfigFileSaver configFileSaver,
        ConfigCacheKey configCacheKey, ISystemClock systemClock, ICSWLogger logger)
    {
        _cacheService = cacheService;
        _configFileSaver = configFileSaver;
        _configCacheKey = configCacheKey;
        _systemClock = systemClock;
        _logger = logger;
    }

    /// <summary>
    /// The statistic of the module, as cached with its settings.
    /// </summary>
    public TStatistic Statistic => GetStatistic(Settings);

    private TSettings Settings => _cacheService.GetConfigCacheItem<TSettings>(_configCacheKey);

    protected abstract TStatistic GetStatistic(TSettings settings);

    public void IncrementModuleUsageCount(bool save = false) => Update(s => s.UsageCount++, save);

    public void UpdateCalibrationDate(bool save = false) => Update(s => s.CalibrationDate = _systemClock.UtcNow, save);

    public void SaveStatistics()
    {
        lock (_syncRoot)
        {
            try
            {
                _configFileSaver.SavePartial(Settings, _configCacheKey);
            }
            catch (Exception ex)
            {
                _logger.LogException($"Saving the hardware statistic of {_configCacheKey} failed.", ex);
            }
        }
    }

    protected void Update(Action<TStatistic> change, bool save = false)
    {
        lock (_syncRoot)
        {
            change(Statistic);
        }

        if (save)
        {
            SaveStatistics();
        }
    }
}
