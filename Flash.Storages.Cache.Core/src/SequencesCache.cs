using Flash.Storages.Cache.Abstractions;
using Microsoft.Extensions.Caching.Memory;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Cache.Core;

public class SequencesCache : ISequencesCache
{
    const string SEQUENCE_CACHE_PREFIX = "Sequence";
    private readonly ICSWLogger _logger;
    private readonly IMemoryCache _cache;

    public SequencesCache(IMemoryCache cache, ICSWLogger logger)
    {
        _cache = cache;
        _logger = logger;
    }
    public TCachedValue GetSequenceCacheItem<TCachedValue>(SequenceCacheKey enumKey)
    {
        return _cache.Get<TCachedValue>($"{SEQUENCE_CACHE_PREFIX}{enumKey}");
    }
    public void SetSequenceCacheItem(SequenceCacheKey enumKey, object value)
    {
        _logger.LogDebug($"setting an item in {nameof(SequencesCache)} for {enumKey}.");
        _cache.Set($"{SEQUENCE_CACHE_PREFIX}{enumKey}", value);
    }
}
