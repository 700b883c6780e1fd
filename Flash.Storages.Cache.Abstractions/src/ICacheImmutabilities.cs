/*
 * Converts between path strings and the config and sequence cache keys, in both directions. It
 * also holds an instrument-and-version string, which is refreshed from an InstrumentSettingsJson.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Instrument;

namespace Flash.Storages.Cache.Abstractions
{
    public interface ICacheImmutabilities
    {
        string InstrumentAndVersion { get; }

        SequenceCacheKey GetSequenceCacheKeyByPath(string key);

        ConfigCacheKey GetConfigCacheKeyByPath(string key);

        string GetPathByConfigCacheKey(ConfigCacheKey configCacheKey);

        string GetPathBySequenceCacheKey(SequenceCacheKey sequenceCacheKey);

        /// <summary>
        /// Changes the path used for the instrument config. Call it before the path is next
        /// resolved.
        /// </summary>
        void OverrideInstrumentConfigJsonPath(string path);

        void UpdateInstrumentAndVersion(InstrumentSettingsJson config);

        IEnumerable<string> GetFullPathOfConfigFilesBySearchPattern(string searchPattern);
    }
}
