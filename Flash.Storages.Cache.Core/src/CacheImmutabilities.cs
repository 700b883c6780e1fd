/*
 * Maps ConfigCacheKey and SequenceCacheKey enum values to the relative file paths declared on
 * them, in both directions, and works out the instrument version and type string for the installed
 * config files. The constructor fills both maps once from every enum value. Lookups by path use
 * the dictionary, and lookups by key scan it. The instrument string starts out lazily from a scan
 * of the Config folder. It can later be replaced by UpdateInstrumentAndVersion, and
 * OverrideInstrumentConfigJsonPath rebinds the InstrumentSettingsJson key to a new path.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Flash.Utils.FileSystem;
using Flash.Configuration;
using Flash.Configuration.Sequence;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Utils.Misc.Extensions;

namespace Flash.Storages.Cache.Core;
public class CacheImmutabilities : ICacheImmutabilities
{
    /// <summary>
    /// Root of every file scan: config files are searched in this folder and all of its subfolders.
    /// </summary>
    readonly string _configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
    private readonly ICSWLogger _logger;
    private readonly IFileSystemUtility _fileSystemUtility;
    /// <summary>
    /// A path maps to one key, so if two enum values declare the same path, the later one in enum
    /// order wins and reverse lookup of the earlier one throws.
    /// </summary>
    Dictionary<string, ConfigCacheKey> _pathToConfigCacheKeyMap;
    Dictionary<string, SequenceCacheKey> _pathToSequenceCacheKeyMap;
    private string _instrumentAndVersion;
    public string InstrumentAndVersion
    {
        get
        {
            // A null result from the scan, when no files match, is not remembered, so each read
            // repeats the disk scan until a value is found or set.
            if(string.IsNullOrWhiteSpace(_instrumentAndVersion))
            {
                _instrumentAndVersion = InitInstrumentAndVersion();
            }
            return _instrumentAndVersion;
        }
    }

    public CacheImmutabilities(ICSWLogger logger, IFileSystemUtility fileSystemUtility)
    {
        this._logger = logger;
        this._fileSystemUtility = fileSystemUtility;
        InitConfigKeysDictionary();
    }

    public ConfigCacheKey GetConfigCacheKeyByPath(string key)
    {
        if (_pathToConfigCacheKeyMap.TryGetValue(key, out var keyValue))
        {
            return keyValue;
        }
        throw new ArgumentException($"For {key} there is no attribute PathForConfigFileAttribute in {nameof(ConfigCacheKey)}. Available are: {string.Join(',', _pathToConfigCacheKeyMap.Select(s=>$" {s.Key}->{s.Value}"))}");
    }

    public string GetPathByConfigCacheKey(ConfigCacheKey configCacheKey)
    {
        // On a miss, FirstOrDefault yields a default pair whose Key is null, and the check below
        // turns that into an ArgumentException that lists every mapping.
        var keyValuePair = _pathToConfigCacheKeyMap.FirstOrDefault(kv => kv.Value == configCacheKey);
        if(!string.IsNullOrEmpty(keyValuePair.Key))
        {
            return keyValuePair.Key;
        }
        throw new ArgumentException($"For {configCacheKey} there is no attribute PathForConfigFileAttribute in {nameof(ConfigCacheKey)}. Available are: {string.Join(',', _pathToConfigCacheKeyMap.Select(s=>$" {s.Key}->{s.Value}"))}");
    }

    public string GetPathBySequenceCacheKey(SequenceCacheKey sequenceCacheKey)
    {
        var keyValuePair = _pathToSequenceCacheKeyMap.FirstOrDefault(kv => kv.Value == sequenceCacheKey);
        if (!string.IsNullOrEmpty(keyValuePair.Key))
        {
            return keyValuePair.Key;
        }
        throw new ArgumentException($"For {sequenceCacheKey} there is no attribute PathForConfigFileAttribute in {nameof(SequenceCacheKey)}. Available are: {string.Join(',', _pathToSequenceCacheKeyMap.Select(s=>$" {s.Key}->{s.Value}"))}");
    }

    public SequenceCacheKey GetSequenceCacheKeyByPath(string path)
    {
        if (_pathToSequenceCacheKeyMap.TryGetValue(path, out var keyValue))
        {
            return keyValue;
        }
        throw new ArgumentException($"For {path} there is no attribute PathForConfigFileAttribute in {nameof(SequenceCacheKey)}. Available are: {string.Join(',', _pathToSequenceCacheKeyMap.Select(s => $" {s.Key}->{s.Value}"))}");
    }

    public void OverrideInstrumentConfigJsonPath(string path)
    {
        _logger.LogInfo("changing path for instrument cache key to " + path);
        // Single throws unless exactly one path maps to InstrumentSettingsJson, and removing the
        // old entry first keeps that true; Add throws if the new path is already mapped.
        _pathToConfigCacheKeyMap.Remove(_pathToConfigCacheKeyMap.Single(kv => kv.Value == ConfigCacheKey.InstrumentSettingsJson).Key);
        _pathToConfigCacheKeyMap.Add(path, ConfigCacheKey.InstrumentSettingsJson);
    }

    /// <summary>
    /// Overwrites any scanned value; the result, e.g. FP1.D01, is the suffix that is stripped from
    /// and added to file names when variants are resolved.
    /// </summary>
    public void UpdateInstrumentAndVersion(InstrumentSettingsJson config) => 
        _instrumentAndVersion = $"{config.Version}.{config.Type}";

    public IEnumerable<string> GetFullPathOfConfigFilesBySearchPattern(string searchPattern)
    {
        string[] excludeFoldersFromCache = { "SimulationConfigs", "Database" };
        // The pattern is a regular expression tested against the full path, not a file-name glob.
        var searchPatternRegex = new Regex(searchPattern);
        // Exclusions match any path that contains those folder names anywhere, and the query is
        // deferred, so the directory is enumerated again each time the result is iterated.
        return _fileSystemUtility.GetEnumerateFiles(_configPath, "*", SearchOption.AllDirectories)
            .Where(file => searchPatternRegex.IsMatch(file) && !excludeFoldersFromCache.Any(file.Contains))
            .Where(x => !x.EndsWith(".DISABLED", StringComparison.InvariantCulture))
            .Where(x => !x.EndsWith(".old", StringComparison.InvariantCulture))
            .Where(x => !x.EndsWith(".bck", StringComparison.InvariantCulture));
    }

    void InitConfigKeysDictionary()
    {
        _pathToConfigCacheKeyMap = new Dictionary<string, ConfigCacheKey>();
        foreach (ConfigCacheKey configKey in Enum.GetValues(typeof(ConfigCacheKey)))
        {
            _pathToConfigCacheKeyMap[configKey.GetPathForConfigFile()] = configKey;
        }
        _pathToSequenceCacheKeyMap = new Dictionary<string, SequenceCacheKey>();
        foreach (SequenceCacheKey sequenceKey in Enum.GetValues(typeof(SequenceCacheKey)))
        {
            _pathToSequenceCacheKeyMap[sequenceKey.GetPathForConfigFile()] = sequenceKey;
        }
    }

    private string InitInstrumentAndVersion()
    {
        // Overlay files are dropped next, so only base JSON and sequence files contribute
        // instrument names.
        var existingConfigFiles = GetFullPathOfConfigFilesBySearchPattern(".json|.sequence");
        List<string> files = existingConfigFiles
            .Where(x => !x.EndsWith(".sim.json", StringComparison.InvariantCulture))
            .Where(x => !x.EndsWith(".var.json", StringComparison.InvariantCulture))
            .NormalizePathToUnix()
            .ToList();

        // A path qualifies when it contains Instrument, any character, an uppercase letter, any
        // character, an uppercase letter and a digit; the shorter pattern then takes its first
        // match anywhere in that path.
        var regexForInstrument = new Regex(@"Instrument.[A-Z].{1}[A-Z]{1}[\d]");
        var regexForInstrumentVersionAndType= new Regex(@"[A-Z].{1}[A-Z]{1}[\d]");
        var allAvailableInstrumentsInstalled = files
            .Where(x => regexForInstrument.IsMatch(x))
            .Select(x => regexForInstrumentVersionAndType.Match(x).Value);
        // With several instruments installed, the last one in enumeration order wins; with none,
        // null is returned.
        return allAvailableInstrumentsInstalled
            .LastOrDefault();
    }
}
