using System.Xml.Serialization;
using Flash.Common.Configuration;
using Flash.Configuration.Sequence;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.FileSystem;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Cache.Core;

/// <summary>
/// Writes configuration changes back to the Config folder and into the cache.
/// A change goes into the key's <c>.var.json</c> overlay, so the shipped base file stays as it was;
/// a configuration that may override its file (<see cref="ConfigJson.CanOverrideFile"/>) replaces the base file.
/// A module's settings are saved as their partial instance: the overlay then holds exactly the module's per-instrument values.
/// Returns the path written and the content written.
/// </summary>
public class ConfigFileSaver : IConfigFileSaver
{
    private readonly ICacheService _cacheService;
    private readonly ICacheImmutabilities _cacheImmutabilities;
    private readonly IFileProvider _fileProvider;
    private readonly IFileSystemUtility _fileSystemUtility;
    private readonly ICSWLogger _logger;

    public ConfigFileSaver(ICacheService cacheService, ICacheImmutabilities cacheImmutabilities,
        IFileProvider fileProvider, IFileSystemUtility fileSystemUtility, ICSWLogger logger)
    {
        _cacheService = cacheService;
        _cacheImmutabilities = cacheImmutabilities;
        _fileProvider = fileProvider;
        _fileSystemUtility = fileSystemUtility;
        _logger = logger;
    }

    public (string fileName, string content) Save<TConfigJson>(TConfigJson config, ConfigCacheKey configCacheKey)
        where TConfigJson : ConfigJson<TConfigJson>, new()
    {
        CheckType<TConfigJson>(configCacheKey);
        var basePath = _cacheImmutabilities.GetPathByConfigCacheKey(configCacheKey);
        var path = config.CanOverrideFile ? ExistingBaseFile(basePath, ".json") : basePath + ".var.json";
        var content = config.ToJson(DefaultValueHandling.Include);
        Write(path, content);
        _cacheService.SetConfigCacheItem(configCacheKey, config);
        return (path, content);
    }

    public (string fileName, string content) SavePartial<TConfigJson>(TConfigJson config, ConfigCacheKey configCacheKey)
        where TConfigJson : ModuleConfigJson<TConfigJson>, new()
    {
        CheckType<TConfigJson>(configCacheKey);
        var path = _cacheImmutabilities.GetPathByConfigCacheKey(configCacheKey) + ".var.json";
        // The partial instance holds every value of the module kept per instrument; values at their
        // default are left out, so the base file's values apply for them.
        var content = config.CreatePartialInstance().ToJson(DefaultValueHandling.Ignore);
        Write(path, content);
        _cacheService.SetConfigCacheItem(configCacheKey, config);
        return (path, content);
    }

    public (string fileName, string content) Save<TSequenceObject>(TSequenceObject sequenceObject, SequenceCacheKey sequenceCacheKey)
        where TSequenceObject : ModuleSequence
    {
        var path = ExistingBaseFile(_cacheImmutabilities.GetPathBySequenceCacheKey(sequenceCacheKey), ".sequence");
        using var writer = new StringWriter();
        new XmlSerializer(typeof(ModuleSequence)).Serialize(writer, sequenceObject);
        var content = writer.ToString();
        Write(path, content);
        return (path, content);
    }

    private string ExistingBaseFile(string basePath, string extension)
    {
        var path = basePath + extension;
        var typeSpecificPath = $"{basePath}.{_cacheImmutabilities.InstrumentAndVersion}{extension}";
        return !_fileSystemUtility.FileExists(path) && _fileSystemUtility.FileExists(typeSpecificPath) ? typeSpecificPath : path;
    }

    private void Write(string path, string content)
    {
        try
        {
            _fileProvider.WriteAllText(path, content);
            _logger.LogInfo($"Configuration saved to {path}");
        }
        catch (Exception e) when (e is UnauthorizedAccessException or IOException)
        {
            throw new InvalidOperationException($"Cannot save configuration file {path}", e);
        }
    }

    private static void CheckType<TConfigJson>(ConfigCacheKey configCacheKey)
    {
        if (configCacheKey.GetCacheType() != typeof(TConfigJson))
        {
            throw new DataMisalignedException($"{nameof(ConfigCacheKey)}.{configCacheKey} holds {configCacheKey.GetCacheType()}, not {typeof(TConfigJson)}");
        }
    }
}
