/*
 * Builds the request that points the service at its master, taking the host from the suite
 * connection settings and both ports from the service settings. Both settings are fetched from the
 * cache once, in the constructor, and Build uses those fetched objects without rereading the
 * cache.
 */
using Flash.Configuration;
using Flash.DataModel.Service;
using Flash.DataModel.Suite;
using Flash.NorvoLio.Client.Dtos;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.NorvoLio.Client.Builders;

public class SetMasterUrlRequestBuilder : ISetMasterUrlRequestBuilder
{
    private readonly NorvoLioSettings _norvoLioSettings;
    private readonly SuiteConnectionSettings _suiteConnectionSettings;

    public SetMasterUrlRequestBuilder(ICacheService cacheService)
    {
        _norvoLioSettings = cacheService.GetNorvoLioSettingsConfigJson();
        // The cast throws InvalidCastException if the given cache service does not also implement
        // IConfigCache.
        _suiteConnectionSettings = ((IConfigCache)cacheService).GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnection);
    }

    public SetMasterUrlRequest Build()
    {
        SuiteConfiguration conf = _suiteConnectionSettings.ToServicePayload();
        return new SetMasterUrlRequest
        {
            Host = conf.Host,
            HttpPortNumber = _norvoLioSettings.MasterUrlHttpPortNumber,
            HttpsPortNumber = _norvoLioSettings.MasterUrlHttpsPortNumber
        };
    }
}
