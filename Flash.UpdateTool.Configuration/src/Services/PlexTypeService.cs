/*
 * Works out the instrument's plex type and records it in two settings files: the versioned
 * "Instrument.{version}.{type}.json" in the config directory and
 * "/etc/InstrumentSerial/Instrument.json". Settings are read from the /etc file and rebuilt
 * without their plex type, which is then decided by instrument type. For P1, an existing /etc
 * value is kept, or else the type is decided from a serial-number list or the old system-features
 * files. Other types are set to five-plex. Writes go through InstrumentService, which backs up
 * each file before overwriting it.
 */
namespace Flash.UpdateTool.Configuration.Services;

using System.IO;
using System.Linq;
using Common.Configuration.InstrumentSettings;
using Common.Instrument;
using ConsoleTool.Core.Interfaces;
using log4net;
using Newtonsoft.Json;
using Utils.FileSystem;

public class PlexTypeService : IPlexTypeService
{
    private readonly ISystemFeaturesService _systemFeaturesService;
    private readonly IInstrumentService _instrumentService;
    private readonly IFileProvider _fileProvider;
    private readonly IFileCommands _fileCommands;
    private readonly string _configPath;
    private readonly ILog _log = LogManager.GetLogger(typeof(PlexTypeService));

    public PlexTypeService(IArgumentsProvider argumentsProvider, 
        IInstrumentService instrumentService,
        ISystemFeaturesService systemFeaturesService,
        IFileProvider fileProvider,
        IFileCommands fileCommands)
    {
        _instrumentService = instrumentService;
        _configPath = argumentsProvider.Get("ConfigPath");
        _systemFeaturesService = systemFeaturesService;
        _fileProvider = fileProvider;
        _fileCommands = fileCommands;
    }

    public void UpdatePlexType(string instrumentVersion, string instrumentType, string[] twoPlexSerialNumbers, string systemFeatureFile)
    {
        var instrumentFileName = $"Instrument.{instrumentVersion}.{instrumentType}.json";
        var instrumentSettingsJsonPath = Path.Combine(_configPath, instrumentFileName);
        var instrumentSettingsJsonEtcPath = Path.Combine("/etc/InstrumentSerial/", "Instrument.json");

        // Both files must exist; otherwise the method logs an error and changes nothing.
        if (!_fileCommands.Exists(instrumentSettingsJsonPath))
        {
            _log.Error("Instrument settings missing in " +  instrumentSettingsJsonPath);
            return;
        }

        if (!_fileCommands.Exists(instrumentSettingsJsonEtcPath))
        {
            _log.Error("Instrument settings missing in " +  instrumentSettingsJsonEtcPath);
            return;
        }

        var instrumentSettingsV0 =
            JsonConvert.DeserializeObject<InstrumentSettingsV0Json>(_fileProvider.ReadAllText(instrumentSettingsJsonEtcPath));
        
        // Only Version, InstrumentInterface, SerialNumber and Type are carried over, so PlexType
        // starts unset and the branches below decide it.
        var instrumentSettings = ConvertToInstrumentSettings(instrumentSettingsV0);

        if (instrumentSettings.Type == InstrumentType.P1)
        {
            if (instrumentSettingsV0.PlexType == null)
            {
                _log.Info($"Instrument P1, no PlexType currently defined in InstrumentSerial");
                // With no PlexType in /etc, the decided value is written to both files.
                HandleP1Instrument(twoPlexSerialNumbers, systemFeatureFile, instrumentSettings.SerialNumber, instrumentSettings);
                SaveAndBackupInstrumentSettings(instrumentSettingsJsonPath, instrumentSettings, instrumentSettingsJsonEtcPath);
            }
            else
            {
                _log.Info($"Instrument P1, PlexType is already defined in InstrumentSerial");
                // PlexType in InstrumentSerial is the preferred PlexType if it already exists
                instrumentSettings.PlexType = instrumentSettingsV0.PlexType.Value;
                // Only the versioned config file is rewritten here; the /etc file already holds
                // this value and is left untouched.
                _instrumentService.SetAndBackupInstrumentSettings(instrumentSettingsJsonPath, instrumentSettings);
            }
        }
        else
        {
            // Non-P1 instruments are set to five-plex; when /etc already says five-plex, neither
            // file is written.
            if (instrumentSettingsV0.PlexType != PlexType.FivePlex)
            {
                _log.Info($"Instrument {instrumentSettings.Type} setting as 5plex");
                instrumentSettings.PlexType = PlexType.FivePlex;
                SaveAndBackupInstrumentSettings(instrumentSettingsJsonPath, instrumentSettings, instrumentSettingsJsonEtcPath);
            }
        }
    }
    
    private InstrumentSettingsJson ConvertToInstrumentSettings(InstrumentSettingsV0Json instrumentSettingsV0)
    {
        return new InstrumentSettingsJson
        {
            Version = instrumentSettingsV0.Version,
            InstrumentInterface = instrumentSettingsV0.InstrumentInterface,
            SerialNumber = instrumentSettingsV0.SerialNumber,
            Type = instrumentSettingsV0.Type
        };
    }

    /// <summary>
    /// A serial number on the supplied list (settings.SpecialInstruments when called from
    /// MigratorService) means dual-plex. Otherwise the number of imaging filters in the old
    /// system-features copies decides.
    /// </summary>
    private void HandleP1Instrument(string[] twoPlexSerialNumbers, string systemFeatureFile, string instrumentSerialNumber, InstrumentSettingsJson instrumentSettings)
    {
        if (twoPlexSerialNumbers.Contains(instrumentSerialNumber))
        {
            _log.Debug("Machine found on 2-plex list. Setting PlexType to 2 in Instrument settings.");
            instrumentSettings.PlexType = PlexType.DualPlex;
        }
        else
        {
            _log.Debug("Machine not found on 2-plex list. Checking SystemFeatures configurations.");
            instrumentSettings.PlexType = _systemFeaturesService.GetPlexType(systemFeatureFile);
            _log.Debug($"MachinePlex type set to: {instrumentSettings.PlexType}");
        }
    }

    /// <summary>
    /// The versioned file is written before the /etc file; if the first write throws, the /etc file
    /// is not changed.
    /// </summary>
    private void SaveAndBackupInstrumentSettings(string instrumentSettingsJsonPath, InstrumentSettingsJson instrumentSettings, string instrumentSettingsJsonEtcPath)
    {
        _instrumentService.SetAndBackupInstrumentSettings(instrumentSettingsJsonPath, instrumentSettings);
        _instrumentService.SetAndBackupInstrumentSettings(instrumentSettingsJsonEtcPath, instrumentSettings);
    }
}
