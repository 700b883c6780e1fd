/*
 * Copies a systemd unit's journal entries for a time span into a caller's stream by running
 * journalctl and writing each output it reports as a line. A per-instance lock keeps dumps from
 * interleaving, and nothing is written unless the Mono check passes.
 */
using Flash.Utils.Processes;
using Talbetra.Flash.Common.Linux;
using Talbetra.Flash.Common.Logger;
using System;
using System.IO;

namespace Talbetra.Flash.Common
{
    public class JournalUtility
    {
        private static readonly DefaultLogger Log = DefaultLogger.Instance;
        private readonly static string LogPrefix = "JournalUtility";

        private readonly object _sync = new object();

        public void DumpServiceLogs(string service, DateTime since, DateTime until, Stream fileStream)
        {
            // This only serializes calls on this same instance; separate instances can dump at
            // once.
            lock (_sync)
            {
                // NOTE: break if not running on Mono (for unit test)
                if (!Utils.IsRunningOnMono())
                {
                    Log.LogInfo("Dumping service log won't be possible. 'journalctl' is not installed!");
                    return;
                }

                Log.LogPrefix(LogPrefix, String.Format("Dumping service log (service: {0}, since: {1}, until: {2})", service, since, until));
                // Both bounds are cut to whole seconds; fractional seconds and the DateTime kind
                // are dropped.
                string sinceArg = since.ToString("yyyy-MM-dd HH:mm:ss");
                string untilArg = until.ToString("yyyy-MM-dd HH:mm:ss");

                // Disposing the writer also closes the caller's stream, so the stream can't be
                // reused after this call.
                using (var sw = new StreamWriter(fileStream))
                {
                    // Null becomes empty, and double quotes and trailing backslashes are removed
                    // before the name is wrapped in quotes.
                    string safeService = (service ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
                    string arguments = String.Format("-u \"{0}\" -o cat --since \"{1}\" --until \"{2}\"", safeService, sinceArg, untilArg);
                    ProcessUtility.RunProcess("journalctl", arguments, output =>
                    {
                        sw.WriteLine(output);
                    });
                }

                Log.LogPrefix(LogPrefix, "Service log dumped");
            }
        }
    }
}
