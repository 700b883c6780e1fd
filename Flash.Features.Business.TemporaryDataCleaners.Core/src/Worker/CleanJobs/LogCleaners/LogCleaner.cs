/*
 * Base clean job that deletes files matching a pattern in one directory once they reach a set age
 * in days. The constructor copies the location, pattern and retention from the config. StartClean
 * walks the matching files lazily and checks cancellation before each delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners.Configs;
using Flash.Utils.Misc;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners;

internal abstract class LogCleaner : ICleanJob
{
    private readonly ICSWLogger _logger;
    private readonly int _retentionDayPeriod;
    private readonly ISystemClock _systemClock;
    private readonly string _logFileSearchPattern;
    private readonly string _logsDirectoryPath;

    protected LogCleaner(ISystemClock systemClock, ILogCleanerConfig logCleanerConfig, ICSWLogger logger)
    {
        _systemClock = systemClock;
        _logger = logger;
        _logsDirectoryPath = logCleanerConfig.LogLocation;
        _logFileSearchPattern = logCleanerConfig.LogFilePattern;
        _retentionDayPeriod = logCleanerConfig.StandardLogRetentionPeriod;
    }

    public void StartClean(CancellationToken cancellationToken)
    {
        _logger.LogDebug($"Deleting logs older than {_retentionDayPeriod} day(s) on {_logsDirectoryPath}.");

        if (!Directory.Exists(_logsDirectoryPath))
        {
            _logger.LogWarn($"Logs directory does not exist: '{_logsDirectoryPath}'.");
            return;
        }

        try
        {
            foreach (var file in EnumerateFilesToDelete())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    _logger.LogInfo("Log cleaning process has been cancelled.");
                    break;
                }

                // The delete goes through MiscUtils.TryCatchAction with a handler that logs a
                // warning naming the file; the outer catch covers errors raised while enumerating
                // the directory.
                MiscUtils.TryCatchAction(file.Delete, _ => _logger.LogWarn("Unable to delete old log file: " + file.Name));
            }
        }
        catch (Exception e)
        {
            _logger.LogException("Something wrong occurred while deleting file.", e);
        }

        // Logged even after cancellation or an enumeration error.
        _logger.LogDebug("Deleting logs finished: " + _logsDirectoryPath);
    }

    private IEnumerable<FileInfo> EnumerateFilesToDelete()
    {
        // Only the top level of the directory is searched. Age is measured from creation time in
        // UTC: with retention 7, a file created exactly 7 days ago is included, and with retention
        // 0 every matching file is.
        return new DirectoryInfo(_logsDirectoryPath)
            .EnumerateFiles(_logFileSearchPattern)
            .Where(x => (_systemClock.UtcNow - x.CreationTimeUtc) >= TimeSpan.FromDays(_retentionDayPeriod));
    }
}
