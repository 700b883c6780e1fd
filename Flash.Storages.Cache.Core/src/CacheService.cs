/*
 * Serves config and sequence objects from the memory caches and, on a cache miss, loads them from
 * disk. JSON files are read and merged with any .var and .sim overlays and instrument-specific
 * variants. They are then deserialized to the type declared on their ConfigCacheKey and stored,
 * while sequence files are read as XML into ModuleSequence. The instrument settings file is
 * handled separately: its Version.Type string picks every other file variant, and its key path
 * must be rebound before it is cached. Each file read is recorded with its last write time in
 * FilesChangeTime.
 */
using System.Collections.Concurrent;
using Flash.Utils.FileSystem;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Configuration;
using Newtonsoft.Json;
using Flash.Configuration.Sequence;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json.Linq;
using Flash.Common.Configuration.InstrumentSettings;

namespace Flash.Storages.Cache.Core;
public class CacheService : ICacheService, IConfigCache, ISequencesCache
{
    /// <summary>
    /// Overlay merge rules: arrays in an overlay replace the base array instead of being appended,
    /// and property names match regardless of case.
    /// </summary>
    private readonly JsonMergeSettings _jsonMergeSettings = new() { MergeArrayHandling = MergeArrayHandling.Replace, PropertyNameComparison = StringComparison.InvariantCultureIgnoreCase };
    private readonly ICacheImmutabilities _cacheImmutabilities;
    private readonly IConfigCache _configCache;
    private readonly ICSWLogger _logger;
    private readonly IFileProvider _fileProvider;
    private readonly IFileSystemUtility _fileSystemUtility;
    private readonly ISequencesCache _sequencesCache;
    /// <summary>
    /// Shared by all instances, it caches the type each ConfigCacheKey declares, so the attribute
    /// lookup happens once per key.
    /// </summary>
    private static readonly ConcurrentDictionary<ConfigCacheKey, Type> configCacheKeysWithTypes = new ();
    /// <summary>
    /// Keyed by the path as read; TryAdd keeps the first recorded time, so a later read of the same
    /// file does not update it.
    /// </summary>
    public ConcurrentDictionary<string, DateTime> FilesChangeTime { get; } = new ConcurrentDictionary<string, DateTime>();
    public CacheService(
        ISequencesCache sequencesCache,
        IConfigCache configCache,
        ICSWLogger logger, IFileProvider fileProvider, 
        ICacheImmutabilities cacheImmutabilities, 
        IFileSystemUtility fileSystemUtility)
    {
        _sequencesCache = sequencesCache;
        _configCache = configCache;
        _logger = logger;
        _fileProvider = fileProvider;
        _fileProvider = fileProvider;
        _cacheImmutabilities = cacheImmutabilities;
        _fileSystemUtility = fileSystemUtility;
    }

    public TCachedValue GetConfigCacheItem<TCachedValue>(ConfigCacheKey enumKey)
    {
        // The requested type must equal the declared type exactly; a base class or interface of it
        // fails and throws IncorrectCacheItemTypeException.
        if(ValidateTCachedValue<TCachedValue>(enumKey))
        {
            var cachedValue = _configCache.GetConfigCacheItem<TCachedValue>(enumKey);
            string path = string.Empty;
            try
            {
                // A miss loads the file, e.g. a key with path Config/Motion/motion loads
                // Config/Motion/motion.json, then reads the cache again, which can still yield
                // null if nothing was stored.
                if (cachedValue == null)
                {
                    _logger.LogInfo($"First calling, loading to cache - {enumKey}");
                    path = enumKey.GetPathForConfigFile() + ".json";
                    ProcessFileConfigurations(path);
                    cachedValue = _configCache.GetConfigCacheItem<TCachedValue>(enumKey);
                    _logger.LogDebug($"{enumKey} was {(cachedValue != null ? "loaded properly" : "not loaded")}");
                }
            }
            catch (Exception e)
            {
                _logger.LogException("During get config file from cache memory unexpected exception occur. Path " + path, e);
                // Rethrown after logging, so the caller still sees the original failure.
                throw;
            }
            return cachedValue;
        }
        else
        {
            var ex = $"{nameof(ConfigCacheKey)}.{enumKey} has no custom attribute CacheTypeAttribute which property 'Type' value equal of {typeof(TCachedValue)}";
            _logger.LogError(ex);
            throw new IncorrectCacheItemTypeException(ex);
        }
    }

    /// <summary>
    /// Unlike GetConfigCacheItem, no declared type is checked; the .sequence file is loaded on a
    /// miss and the cache is read again.
    /// </summary>
    public TCachedValue GetSequenceCacheItem<TCachedValue>(SequenceCacheKey enumKey)
    {
        var cachedValue = _sequencesCache.GetSequenceCacheItem<TCachedValue>(enumKey);
        if (cachedValue == null)
        {
            _logger.LogInfo($"First calling, loading to cache - {enumKey}");
            string path = enumKey.GetPathForConfigFile() + ".sequence";
            ProcessFileConfigurations(path);
            cachedValue = _sequencesCache.GetSequenceCacheItem<TCachedValue>(enumKey);
            _logger.LogDebug($"{enumKey} was {(cachedValue != null ? "loaded properly" : "not loaded")}");
        }
        return cachedValue;
    }

    /// <summary>
    /// example path configuration/motion/x.json
    /// </summary>
    public void ProcessFileConfigurations(params string[] filesRequired)
    {
        // Paths are routed by substring, so a path containing neither .json nor .sequence is
        // ignored; JSON files load before sequences, and reading InstrumentAndVersion may trigger
        // its first directory scan.
        var jsonFiles = filesRequired.Where(jsonPath => jsonPath.Contains(".json"));
        LoadConfigFiles(jsonFiles, _cacheImmutabilities.InstrumentAndVersion);
        var sequenceFiles = filesRequired.Where(seqPath => seqPath.Contains(".sequence"));
        LoadSequenceFiles(sequenceFiles, _cacheImmutabilities.InstrumentAndVersion);
    }

    public void ProcessInstrumentConfig()
    {
        var pathToInstrumentSettings = this.GetApplicationSettingsConfigJson().ControlSoftwareSettings
                                                                              .InstrumentConfigPath;
        (string key,string extension) resultKeyAndExtension;
        try
        {
            // Throws when the path has no Config segment; the fallback then keys the file by its
            // whole path minus .json.
            resultKeyAndExtension = GetKeyAndExtensionFromFile(pathToInstrumentSettings,_cacheImmutabilities.InstrumentAndVersion);
            //Try again to create a key with base config path, will use base path for key
        }
        catch
        {
            resultKeyAndExtension = (key: pathToInstrumentSettings.Replace(".json",string.Empty),extension: ".json");
        }
        //We need to update map because for instrument file we create key based on instrument and version.Type e.g FP1X.D01
        _cacheImmutabilities.OverrideInstrumentConfigJsonPath(resultKeyAndExtension.key);
        // The merge uses the instrument string known before this file is read; only afterwards is
        // it replaced by Version.Type from the file itself.
        var instrumentSettingJsonAsString = MergeConfigsForBaseConfigPath(pathToInstrumentSettings,_cacheImmutabilities.InstrumentAndVersion);
        var instrumentSettings = JsonConvert.DeserializeObject<InstrumentSettingsJson>(instrumentSettingJsonAsString);
        _cacheImmutabilities.UpdateInstrumentAndVersion(instrumentSettings);
        AddToCache(instrumentSettingJsonAsString,resultKeyAndExtension.key,resultKeyAndExtension.extension);

    }

    public void SetConfigCacheItem(ConfigCacheKey enumKey, object value)
    {
        _configCache.SetConfigCacheItem(enumKey, value);
    }

    public void SetSequenceCacheItem(SequenceCacheKey enumKey, object value)
    {
        _sequencesCache.SetSequenceCacheItem(enumKey, value);
    }

    void AddFileToCollection(string file) => FilesChangeTime.TryAdd(file, _fileProvider.GetLastWriteTime(file));

    void AddToCache(string content, string key, string extension)
    {
        // Any other extension is ignored and nothing is cached.
        if (extension == ".json")
        {
            var configKey = _cacheImmutabilities.GetConfigCacheKeyByPath(key);
            var type = configKey.GetCacheType();
            var obj = _fileProvider.DeserializeObject(content, type);
            this.SetConfigCacheItem(configKey, obj);
        }
        else if (extension == ".sequence")
        {
            var sequenceKey = _cacheImmutabilities.GetSequenceCacheKeyByPath(key);
            var obj = _fileProvider.DeserializeXmlObject<ModuleSequence>(content);
            // The key already lacks its extension and instrument suffix, so
            // Config/Sequences/Verification gives the name Verification.
            obj.SequenceFileName = Path.GetFileNameWithoutExtension(key);
            this.SetSequenceCacheItem(sequenceKey, obj);
        }
    }
    /// <summary>
    /// Gets key and extension with which will be created cache item
    /// </summary>
    private static (string key, string ext) GetKeyAndExtensionFromFile(string file, string currentInstrumentAndVersionType)
    {
        // Config/Motion/motion.json   Config/Motion/motion.var.json  Config/Imager/Tuning/tuning.FP1.D01.var.json                  
        var pathPartsBeforePathWithExtension = file.Split(Path.AltDirectorySeparatorChar);
        // Splits on forward slashes only, so paths need Unix separators; everything from the first
        // Config segment on is kept, and without one IndexOf returns -1 and the range throws.
        var relativePathToConfig = string.Join(Path.AltDirectorySeparatorChar,pathPartsBeforePathWithExtension[Array.IndexOf(pathPartsBeforePathWithExtension,"Config")..]);
        var extension = Path.GetExtension(file);
        // Path.GetExtension returns only the last extension, so motion.var.json keeps .var in its
        // key; Replace removes every occurrence of that text.
        var key = relativePathToConfig.Replace(extension, string.Empty);

        // With FP1.D01, Config/Imager/Tuning/tuning.FP1.D01.json gives the key
        // Config/Imager/Tuning/tuning, so the instrument-specific file shares the base file's key.
        if (key.Contains(currentInstrumentAndVersionType))
            key = key.Replace("." + currentInstrumentAndVersionType, string.Empty);
        return (key,extension);
    }

    void LoadConfigFiles(IEnumerable<string> filePaths, string currentInstrumentAndVersionType)
    {
        var instrumentSettingsBaseFilePath =  ConfigCacheKey.InstrumentSettingsJson.GetPathForConfigFile()+".json";
        foreach (var file in filePaths)
        {
            (string key, string extension) resultKeyAndExtension = GetKeyAndExtensionFromFile(file,currentInstrumentAndVersionType);
            // The instrument settings file goes to ProcessInstrumentConfig, which takes its path
            // from the application settings, not from this file path.
            var isInstrumentSettings = resultKeyAndExtension.key + resultKeyAndExtension.extension == instrumentSettingsBaseFilePath;
            if(isInstrumentSettings)
            {
                //Process the special instrument file!
                this.ProcessInstrumentConfig();
            }
            else
            {
                var resultString  = MergeConfigsForBaseConfigPath(file, currentInstrumentAndVersionType);
                AddToCache(resultString, resultKeyAndExtension.key, resultKeyAndExtension.extension);
            }
        }
    }

    void LoadSequenceFiles(IEnumerable<string> filePaths, string currentInstrumentAndVersionType)
    {         
        foreach (var file in filePaths)
        {
            var path = file;
            // Tries the base name first, then the instrument-specific name; if neither exists, the
            // error lists the folder's files and this sequence is skipped.
            if(!_fileSystemUtility.FileExists(path))
            {
                path = path.Replace(".sequence","."+ currentInstrumentAndVersionType + ".sequence");//e.g Sequences/Verification.FP1.D01.sequence
                if (!_fileSystemUtility.FileExists(path))
                {
                    var directory = Path.GetDirectoryName(path);
                    var availableFiles = new String[]{"No Directory found"};
                    if(Directory.Exists(directory))
                    {
                        availableFiles = Directory.GetFiles(directory).Select(Path.GetFileName).ToArray();
                    }
                    _logger.LogError($"Could not find sequences {file} or {path}. Files in this directory: {string.Join(", ", availableFiles)} ");
                    continue;
                }

            }
            // Content comes from the resolved path, but the key below is built from the requested
            // name, so both variants are cached under the same SequenceCacheKey.
            var content = _fileProvider.ReadAllText(path);
            //Normalize file to unix in order for cache to work Sequences/Verification.sequence
            //normalize Sequences/Verification.FP1.D01
            var (key, extension) = GetKeyAndExtensionFromFile(file, currentInstrumentAndVersionType);
            try
            {
                AddFileToCollection(file);
                AddToCache(content,key,extension);
            }
            catch (Exception e)
            {
                // Failures are logged with the file content and swallowed, so the remaining
                // sequences still load.
                _logger.LogException($"Sequence was not added to cache: {key}, {extension}, {file}, {path} {Environment.NewLine} {content}", e);
            }
        }
    }
    void MergeAndStartWatchingIfExists(string configFilePath, JContainer container)
    {
        // Overlays that don't exist are skipped; only existing ones are merged and recorded.
        if(_fileSystemUtility.FileExists(configFilePath))
        {
            MergeConfigFileToContainer(container,configFilePath);
            AddFileToCollection(configFilePath);
        }
    }
    void MergeConfigFileToContainer(JContainer container, string configPath)
    {      
            var extentionConfigJson = JToken.Parse(this._fileProvider.ReadAllText(configPath));
            // Merges into the container in place; values from this file override earlier ones for
            // the same property.
            container.Merge(extentionConfigJson, _jsonMergeSettings);
    }

    string MergeConfigsForBaseConfigPath(string path, string currentInstrumentAndVersionType)
    {
        var instrumentSuffix = "." + currentInstrumentAndVersionType;
        // Falls back to the instrument-specific base file, e.g. Config/Motion/motion.json becomes
        // Config/Motion/motion.FP1.D01.json when the plain file is absent.
        if(!_fileSystemUtility.FileExists(path))
        {
            path = path.Replace(".json",instrumentSuffix+".json");
        }
        // The cast requires the root to be a JSON object or array.
        var currentConfigJson = (JContainer)JToken.Parse(_fileProvider.ReadAllText(path));
        AddFileToCollection(path);
        var directory = Path.GetDirectoryName(path);
        var filenameWithInstrument = Path.GetFileNameWithoutExtension(path);
        // Stripping the suffix gives the plain name, so both overlay variants are found whichever
        // base file was used.
        var filename = filenameWithInstrument.Replace(instrumentSuffix, string.Empty);
        var varFilePath_typeNotSpecified = Path.Combine(directory,filename+".var.json");
        var varFilePath_typeSpecified = Path.Combine(directory, filename+instrumentSuffix+".var.json");
        // Order sets precedence, each file overriding the ones before it: motion.var.json,
        // motion.FP1.D01.var.json, motion.sim.json, then motion.FP1.D01.sim.json.
        MergeAndStartWatchingIfExists(varFilePath_typeNotSpecified,currentConfigJson);
        MergeAndStartWatchingIfExists(varFilePath_typeSpecified,currentConfigJson);

        var simFilePath_typeNotSpecified = Path.Combine(directory,filename+".sim.json");
        var simFilePath_typeSpecified = Path.Combine(directory, filename + instrumentSuffix+".sim.json");
        MergeAndStartWatchingIfExists(simFilePath_typeNotSpecified,currentConfigJson);
        MergeAndStartWatchingIfExists(simFilePath_typeSpecified,currentConfigJson);
        return currentConfigJson.ToString();
    }

    /// <summary>
    /// The first call per key stores its declared type; later calls reuse it from the shared
    /// dictionary.
    /// </summary>
    static bool ValidateTCachedValue<T>(ConfigCacheKey enumKey)
    {
        // get cached or cache and get
        Type enumAttribute = configCacheKeysWithTypes.GetOrAdd(enumKey, enumKeyString => enumKey.GetCacheType());
        return enumAttribute == typeof(T);
    }
}
