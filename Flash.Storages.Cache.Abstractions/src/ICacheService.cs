/*
 * Joins config and sequence caching, and adds a map from strings to change times plus two
 * processing entry points.
 */
using System;
using System.Collections.Concurrent;

namespace Flash.Storages.Cache.Abstractions
{
    public interface ICacheService
        : IConfigCache, ISequencesCache
    {
        ConcurrentDictionary<string, DateTime> FilesChangeTime { get; }

        void ProcessFileConfigurations(params string[] filesRequired);

        void ProcessInstrumentConfig();
    }
}
