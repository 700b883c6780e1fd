using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Flash.Common;
using Flash.Common.Services.JournalLogs.Abstractions;
using Flash.Configuration.Extensions;
using Talbetra.Flash.Common.Linux.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.Common.Services.JournalLogs;

internal sealed class JournalLogsService : IJournalLogsService
{
    private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
    private const string LOGS_DIRECTORY = "Logs";

    private readonly ICSWLogger _logger;
    private readonly IProcessLauncher _processLauncher;

    public JournalLogsService(ICSWLogger logger, IProcessLauncher processLauncher)
    {
        _logger = logger;
        _processLauncher = processLauncher;
    }

    public string GetJournalLogsGenerationArguments(DateTime since, DateTime until, IEnumerable<string> services)
    {
        var units = string.Concat(services.Select(s => $"-u \"{s.Replace("\"", string.Empty)}\" "));
        return $"{units}-o short-iso --no-pager --since \"{since.ToString(DATE_FORMAT)}\" --until \"{until.ToString(DATE_FORMAT)}\"";
    }

    public void DumpJournalLogs(DateTime since, DateTime until)
    {
        try
        {
            var service = GlobalConstants.FlashServices.FlashMain.GetDescription();
            var result = _processLauncher.RunToCompletion("journalctl", GetJournalLogsGenerationArguments(since, until, new[] { service }));
            Directory.CreateDirectory(LOGS_DIRECTORY);
            var path = Path.Combine(LOGS_DIRECTORY, $"journal_{service}_{DateTime.Now:yyyyMMdd_HHmmss}.log");
            File.WriteAllText(path, result.StandardOutput);
            _logger.LogInfo($"Journal logs dumped to {path}.");
        }
        catch (Exception ex)
        {
            _logger.LogException("Dumping journal logs failed.", ex);
        }
    }
}
