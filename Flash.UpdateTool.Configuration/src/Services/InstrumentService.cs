/*
 * Reads the instrument description from "/etc/InstrumentSerial/Instrument.json", falling back to
 * "Instrument.json" under the ConfigPath argument, and writes instrument settings JSON with an
 * optional backup. Every read method reloads and parses the file on each call. When no file is
 * found, or the type cannot be read, the whole process ends with exit code -1 instead of returning
 * an error. Writes serialize the settings as indented JSON over the target path.
 */
namespace Flash.UpdateTool.Configuration.Services;

using System;
using System.IO;
using Common.Configuration.InstrumentSettings;
using ConsoleTool.Core.Interfaces;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class InstrumentService : IInstrumentService
{
    /// <summary>
    /// GetInstrumentVersion returns this when the file has no "Version" key.
    /// </summary>
    private const string DEFAULT_INSTRUMENT_VERSION = "D";
    private readonly string configPath;
    private readonly ILog log = LogManager.GetLogger(typeof(InstrumentService));

    public InstrumentService(IArgumentsProvider argumentsProvider)
    {
        // Directory holding the fallback Instrument.json, read once from the arguments provider.
        configPath = argumentsProvider.Get("ConfigPath");
    }

    public string GetInstrumentSerialNumber()
    {
        var obj = readInstrumentConfiguration();
        // A missing key returns null instead of throwing.
        if (!obj.ContainsKey("SerialNumber")) return null!;
        return obj["SerialNumber"].Value<string>();
    }

    public string GetInstrumentType()
    {
        // New method, check etc location first, old location check result in migrated location; /Methods/Assays/Instrument.Json
        var etcInstrumentJsonPath = Path.Combine("/etc/InstrumentSerial/", "Instrument.json");
        string instrumentPath;
        // The /etc copy is used whenever it exists; the ConfigPath copy is read only as a
        // fallback.
        if (File.Exists(etcInstrumentJsonPath))
        {
            instrumentPath = etcInstrumentJsonPath;
        }
        else
        {
            instrumentPath = Path.Combine(configPath, "Instrument.json");
            if (!File.Exists(instrumentPath))
            {
                log.Error("Instrument configuration file not found");
                // Environment.Exit ends the process, so the return below is not reached in
                // practice.
                Environment.Exit(-1);
                return null!;
            }
        }

        var fileContent = File.ReadAllText(instrumentPath);
        try
        {
            // A missing "Type" key or invalid JSON throws here, and the catch then exits the
            // process as well.
            return JObject.Parse(fileContent)["Type"].Value<string>();
        }
        catch
        {
            log.Error("Instrument plate type not found");
            Environment.Exit(-1);
            return null!;
        }
    }

    public string GetInstrumentVersion()
    {
        var obj = readInstrumentConfiguration();
        if (!obj.ContainsKey("Version")) return DEFAULT_INSTRUMENT_VERSION;

        return obj["Version"].Value<string>();
    }

    public void SetAndBackupInstrumentSettings(string path, InstrumentSettingsJson instrumentSettings)
    {
        // The backup sits next to the target, e.g. "Instrument.json" is copied to
        // "Instrument.json.bck".
        var backupSettingsPath = path + ".bck";
       
        log.Debug($"Backing up Instrument settings from {path} to {backupSettingsPath}");
        try
        {
            // File.Copy without overwrite fails when a backup already exists, so the earliest
            // backup is kept. The failure is only logged, and the write below still happens.
            File.Copy(path, backupSettingsPath);
        }
        catch (Exception e)
        {
            log.Error($"Can't create backup of {path} to {backupSettingsPath}. Error: {e.Message}");
        }
        SetInstrumentSettings(path, instrumentSettings);
    }
    
    public void SetInstrumentSettings(string path, InstrumentSettingsJson instrumentSettings)
    {
        try
        {
            var instrumentJsonString =
                JsonConvert.SerializeObject(instrumentSettings, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(path, instrumentJsonString);
        }
        catch (Exception e)
        {
            log.Error($"Failed to write to the Instrument file (path: {path})", e);
            // The exception is rethrown after logging, so SaveAndBackupInstrumentSettings in
            // PlexTypeService stops at the first failed write.
            throw;
        }
    }
        
    /// <summary>
    /// Uses the same lookup order as GetInstrumentType. JSON parse errors are not caught here and
    /// reach the caller.
    /// </summary>
    private JObject readInstrumentConfiguration()
    {
        // New method, check etc location first, old location check result in migrated location; /Methods/Assays/Instrument.Json
        var etcInstrumentJsonPath = Path.Combine("/etc/InstrumentSerial/", "Instrument.json");
        string instrumentPath;
        if (File.Exists(etcInstrumentJsonPath))
        {
            instrumentPath = etcInstrumentJsonPath;
        }
        else
        {
            instrumentPath = Path.Combine(configPath, "Instrument.json");
            if (!File.Exists(instrumentPath))
            {
                log.Error("Instrument configuration file not found");
                Environment.Exit(-1);
            }
        }

        var instrumentFile = File.ReadAllText(instrumentPath);
        var jObject = JObject.Parse(instrumentFile);
        return jObject;
    }
}
