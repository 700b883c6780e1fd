using Flash.DataModel.Suite;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.SuiteConnectionConfigurator.Core;

/// <summary>
/// Reads the Suite connection from the cached settings on each call, so a changed Suite address is seen at once.
/// </summary>
internal class SoftwareSuiteConfiguration : ISoftwareSuiteConfiguration
{
    private readonly ICacheService _cacheService;

    public SoftwareSuiteConfiguration(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public SuiteConnectionSettings ConnectionSetting =>
        _cacheService.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings);

    public string Url => ConnectionSetting.Url;

    public bool IgnoreLockApiFailure => _cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.IgnoreLockApiFailure;

    public int ConnectionCheckLoggingIntervalInSeconds =>
        _cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.ConnectionCheckLoggingIntervalInSeconds;

    public string TimeFormat => _cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.DateTimeStringFormat;
}
