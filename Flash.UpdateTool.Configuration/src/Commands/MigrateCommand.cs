namespace Flash.UpdateTool.Configuration.Commands;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConsoleTool.Core.Interfaces;
using Data;
using log4net;
using Services;
using Utils.FileSystem;

/// <summary>
///     Migrates every file of the configuration folder (argument or setting ConfigPath) against
///     its previous version <c>&lt;file&gt;.old</c>, as the settings' InstrumentMigration says.
/// </summary>
public class MigrateCommand : ICommand
{
    private const string OldExtension = ".old";
    private const string BackupExtension = ".bck";

    private readonly IArgumentsProvider _argumentsProvider;
    private readonly IConfigurationProvider<Configuration> _configurationProvider;
    private readonly IInstrumentService _instrumentService;
    private readonly IMigratorService _migratorService;
    private readonly IFileCommands _fileCommands;
    private readonly ILog _log = LogManager.GetLogger(typeof(MigrateCommand));

    public MigrateCommand(
        IArgumentsProvider argumentsProvider,
        IConfigurationProvider<Configuration> configurationProvider,
        IInstrumentService instrumentService,
        IMigratorService migratorService,
        IFileCommands fileCommands)
    {
        _argumentsProvider = argumentsProvider;
        _configurationProvider = configurationProvider;
        _instrumentService = instrumentService;
        _migratorService = migratorService;
        _fileCommands = fileCommands;
    }

    public Task ExecuteAsync()
    {
        var configPath = _argumentsProvider.Get("ConfigPath");
        if (string.IsNullOrEmpty(configPath) || !Directory.Exists(configPath))
        {
            _log.Error($"Configuration folder '{configPath}' not found");
            Environment.ExitCode = 1;
            return Task.CompletedTask;
        }

        var settings = _configurationProvider.GetConfiguration().InstrumentMigration;
        var instrumentVersion = _instrumentService.GetInstrumentVersion();
        var instrumentType = _instrumentService.GetInstrumentType();
        _log.Info($"Migrating configuration folder '{configPath}' of instrument {instrumentVersion}.{instrumentType}");

        var newFiles = Directory.GetFiles(configPath, "*", SearchOption.AllDirectories)
            .Where(f => !f.EndsWith(OldExtension, StringComparison.Ordinal) && !f.EndsWith(BackupExtension, StringComparison.Ordinal))
            .OrderBy(f => f, StringComparer.Ordinal);
        foreach (var newFile in newFiles)
        {
            var oldFile = newFile + OldExtension;
            _migratorService.Migrate(newFile, _fileCommands.Exists(oldFile) ? oldFile : string.Empty,
                settings, instrumentVersion, instrumentType);
        }

        _log.Info("Migration finished");
        return Task.CompletedTask;
    }
}
