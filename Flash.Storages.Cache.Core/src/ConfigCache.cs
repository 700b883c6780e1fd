/*
 * Stores and reads config objects in the shared IMemoryCache under the key Config plus the enum
 * name, with no expiration set here.
 */
using Flash.Storages.Cache.Abstractions;
using Microsoft.Extensions.Caching.Memory;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Cache.Core;

public class ConfigCache : IConfigCache
{
    const string CONFIG_CACHE_PREFIX = "Config";
    private readonly ICSWLogger _logger;
    private readonly IMemoryCache _cache;

    public ConfigCache(IMemoryCache cache, ICSWLogger logger)
    {
        _cache = cache;
        _logger = logger;
    }
    public TCachedValue GetConfigCacheItem<TCachedValue>(ConfigCacheKey enumKey)
    {
        // Returns default(TCachedValue), null for reference types, when no entry exists under this
        // key.
        return _cache.Get<TCachedValue>($"{CONFIG_CACHE_PREFIX}{enumKey}");
    }
    public void SetConfigCacheItem(ConfigCacheKey enumKey, object value)
    {
        _logger.LogDebug($"setting an item in {nameof(ConfigCache)} for {enumKey}.");
        _cache.Set($"{CONFIG_CACHE_PREFIX}{enumKey}", value);
    }
}
