/*
 * Exports NorvoLio log rows within a time window from its SQLite database to a CSV file. It runs
 * sqlite3 through bash, then calls sync on the target directory. On Windows it returns without
 * doing anything. A failing command gets three attempts in all, with a pause between them, and the
 * last failure is raised as NorvoLioLogsManagerException.
 */
using System;
using System.IO;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Linux.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioLogsManager : INorvoLioLogsManager
    {
        private const string FILTER_DATE_TIME_FORMAT = "yyyy-MM-ddTHH:mm:ssZ";
        private const int MILLISECONDS_SLEEP = 10000;
        /// <summary>
        /// Both time bounds are exclusive, so rows stamped exactly at since or until are left out.
        /// Slots 2 and 3 receive the output file and its directory, already shell-quoted.
        /// </summary>
        private const string GETS_LOGS_SQL_AND_WRITE_TO_FILE = "sqlite3 -header -column -csv /opt/ralsatra/norvolio/db/NorvoLio.db " +
                                                               " \"SELECT * FROM Logs WHERE Timestamp > '{0}' AND Timestamp < '{1}'" + 
                                                               "ORDER BY id;\" " + 
                                                               " > {2} && sync {3}";

        private readonly IDelayer _delayer;
        private readonly ISystemInformationProvider _systemInformationProvider;
        private readonly ICSWLogger _logger;
        private readonly IProcessLauncher _processLauncher;

        public NorvoLioLogsManager(ICSWLogger logger, IProcessLauncher processLauncher,
            IDelayer delayer, ISystemInformationProvider systemInformationProvider)
        {
            _logger = logger;
            _processLauncher = processLauncher;
            _delayer = delayer;
            _systemInformationProvider = systemInformationProvider;
        }

        public void SaveLogsToFile(DateTime since, DateTime until, string logFilePath)
        {
            if (_systemInformationProvider.IsWindows)
                return;

            _logger.LogInfo($"Saving NorvoLio logs to {logFilePath}");

            // Both bounds use the same pattern. The DateTime is formatted as it is, with no
            // conversion of its kind, and the T and Z are copied as literal characters.
            var getLogsCommandLine =
                string.Format(GETS_LOGS_SQL_AND_WRITE_TO_FILE, since.ToString(FILTER_DATE_TIME_FORMAT),
                    until.ToString(FILTER_DATE_TIME_FORMAT), QuoteForShell(logFilePath),
                    QuoteForShell(Path.GetDirectoryName(logFilePath)));

            ProcessResult result = null;
            // Attempts 0 and 1 log a warning and sleep after failing. Attempt 2 breaks out, so
            // three failures reach the throw below, while any success returns at once.
            for (int retries = 0; retries < 3; retries++)
            {
                result = _processLauncher.RunToCompletionUsingBash(getLogsCommandLine, true);

                if (result.IsSuccessExitCode) return;

                if (retries >= 2)
                {
                    break;
                }

                _logger.LogWarn("Unable to obtain NorvoLio logs from DB. Retrying...");
                _delayer.ThreadSleep(MILLISECONDS_SLEEP);
            }

            throw new NorvoLioLogsManagerException(
                $"Unable to save NorvoLio logs to file: {logFilePath}. Process: {result}, error: {result.StandardError}");
        }

        /// <summary>
        /// Wraps the value in single quotes and rewrites each embedded quote as '\'' (close,
        /// escaped quote, reopen), so a'b becomes 'a'\''b'. A null becomes empty, as
        /// GetDirectoryName gives for a root path, and then sync runs with no argument.
        /// </summary>
        private static string QuoteForShell(string value)
        {
            if (value == null)
                return string.Empty;

            return "'" + value.Replace("'", "'\\''") + "'";
        }
    }

    /// <summary>
    /// Thrown by SaveLogsToFile after the last failed attempt. Its message carries the process
    /// result and its standard error.
    /// </summary>
    public class NorvoLioLogsManagerException : Exception
    {
        public NorvoLioLogsManagerException(string message) : base(message)
        {
        }
    }
}
