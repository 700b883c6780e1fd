using System;
using System.IO;
using Flash.Features.Business.DataBackup.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.DataBackup;

/// <summary>
/// The update tool keeps a copy "&lt;file&gt;.bck" of the instrument settings it changes (in the program's Config
/// folder and in /etc/InstrumentSerial). A file that is missing while its copy remains is restored from it.
/// </summary>
internal sealed class BackupService : IBackupService
{
    private const string BACKUP_EXTENSION = ".bck";
    private static readonly string[] Directories = { "Config", "/etc/InstrumentSerial" };

    private readonly ICSWLogger _logger;

    public BackupService(ICSWLogger logger)
    {
        _logger = logger;
    }

    public void Restore()
    {
        foreach (var directory in Directories)
        {
            if (!Directory.Exists(directory))
                continue;

            foreach (var backup in Directory.EnumerateFiles(directory, "*" + BACKUP_EXTENSION, SearchOption.AllDirectories))
            {
                var file = backup[..^BACKUP_EXTENSION.Length];
                if (File.Exists(file))
                    continue;

                try
                {
                    File.Copy(backup, file);
                    _logger.LogWarn($"Restored missing {file} from its backup.");
                }
                catch (Exception ex)
                {
                    _logger.LogException($"Unable to restore {file} from its backup.", ex);
                }
            }
        }
    }
}
