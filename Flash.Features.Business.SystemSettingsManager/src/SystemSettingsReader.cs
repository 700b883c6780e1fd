using Flash.DataModel.Service;
using Flash.Features.Business.SystemSettingsManager.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.SystemSettingsManager;

public sealed class SystemSettingsReader : ISystemSettingsReader
{
    private readonly ICacheService _cacheService;

    public SystemSettingsReader(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public SystemSettingsInfo GetSettings() => (SystemSettingsInfo)_cacheService.GetSystemSettings();
}
