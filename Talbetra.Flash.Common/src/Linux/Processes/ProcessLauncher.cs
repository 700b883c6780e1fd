/*
 * Runs external programs synchronously and returns a ProcessResult with exit code, start time,
 * duration and captured output. The three public entry points only shape the command (adding sudo,
 * wrapping it in bash -c, or passing it through). All of them go into RunToCompletionImpl, which
 * starts the process, drains both output streams, waits for exit and logs. A non-zero exit code is
 * always logged as a warning. Start and success messages are skipped only when logErrorsOnly is
 * set and debug logging is off.
 */
using System;
using System.Diagnostics;
using System.Text;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Talbetra.Flash.Common.Linux.Processes
{
    public sealed class ProcessLauncher : IProcessLauncher
    {
        /// <summary>
        /// The logger receives start, result and warning messages; the clock supplies the UTC start
        /// timestamp.
        /// </summary>
        private readonly ICSWLogger      _logger;
        private readonly ISystemClock _systemClock;

        //--------------------------------------------------------------------------------

        public ProcessLauncher(ICSWLogger logger, ISystemClock dateTime)
        {
            _logger      = logger;
            _systemClock = dateTime;
        }

        //--------------------------------------------------------------------------------

        public ProcessResult RunToCompletionAsSuperUser(string fileName, string args)
        {
            // fileName and args are joined with a space into sudo's arguments without quoting: ls
            // with -l /tmp gives sudo ls -l /tmp.
            return RunToCompletionImpl("/usr/bin/sudo", fileName + " " + args, logErrorsOnly: false);
        }

        //--------------------------------------------------------------------------------

        public ProcessResult RunToCompletion(string fileName, string args)
        {
            return RunToCompletionImpl(fileName, args, logErrorsOnly: false);
        }

        //--------------------------------------------------------------------------------

        public ProcessResult RunToCompletionUsingBash(string bashArgs, bool logErrorsOnly = false)
        {
            // Double quotes are escaped so the command can sit inside one quoted -c argument: echo
            // "hi" becomes -c "echo \"hi\"".
            var escapedArgs = bashArgs.Replace("\"", "\\\"");

            var arguments   = "-c \"" + escapedArgs + "\"";

            return RunToCompletionImpl("bash", arguments, logErrorsOnly);
        }

        //--------------------------------------------------------------------------------

        private ProcessResult RunToCompletionImpl(string fileName, string arguments, bool logErrorsOnly = false)
        {
            // Both streams are redirected so they can be captured, which requires UseShellExecute
            // to be false.
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                RedirectStandardError  = true,
                RedirectStandardOutput = true,
                CreateNoWindow         = true,
                UseShellExecute        = false
            };

            //----------------------------------
            // Process Start
            //----------------------------------

            if (logErrorsOnly == false || _logger.IsDebugEnabled)
                _logger.LogInfo($"Starting process: {fileName} {arguments}");
            
            // The start time comes from the injected clock, while the duration comes from the
            // stopwatch, which is not affected by wall-clock changes.
            var processStartTimestampUtc = _systemClock.UtcNow;

            var stopwatch = Stopwatch.StartNew();

            // The using declaration disposes the process when the method returns.
            using var process = Process.Start(startInfo)!;

            //----------------------------------
            // Result
            //----------------------------------

            var stdErrTask = process.StandardError.ReadToEndAsync();

            // stderr is read asynchronously while stdout is read to the end on this thread.
            // Reading both in turn could deadlock once the child fills the pipe buffer of the
            // stream not being read.
            var stdOut = process.StandardOutput.ReadToEnd();

            var stdErr = stdErrTask.GetAwaiter().GetResult();

            // Called after both streams reach end of file, so ExitCode can then be read.
            process.WaitForExit();

            var cswProcessResult = new ProcessResult(fileName, arguments)
            {
                ExitCode = process.ExitCode,

                StartedAtUtc      = processStartTimestampUtc,
                ExecutionDuration = stopwatch.Elapsed,

                StandardOutput = stdOut,
                StandardError  = stdErr
            };

            //================================
            // Logging
            //================================

            if (cswProcessResult.IsSuccessExitCode == false)
            {
                // Failures are logged as warnings whatever logErrorsOnly says.
                _logger.LogWarn(CreateResultMessage(cswProcessResult));
            }
            else
            {
                if (logErrorsOnly == false || _logger.IsDebugEnabled)
                    _logger.LogInfo(CreateResultMessage(cswProcessResult));
            }

            return cswProcessResult;
        }

        //--------------------------------------------------------------------------------

        private static string CreateResultMessage(ProcessResult result)
        {
            // Builds a multi-line log entry with the duration, exit code, full command and both
            // outputs; an empty or null stream is shown as <n/a>.
            var sb = new StringBuilder();

            var dataAvailableStdOut = string.IsNullOrEmpty(result.StandardOutput) == false;
            var dataAvailableStdErr = string.IsNullOrEmpty(result.StandardError)  == false;

            sb.AppendLine($"Process finished in {result.ExecutionDuration} with exit code: {result.ExitCode}");
            sb.AppendLine($"Command: {result.FileName} {result.Arguments}");
            sb.AppendLine("Std. Output:");
            sb.AppendLine(dataAvailableStdOut ? result.StandardOutput : "<n/a>");
            sb.AppendLine("--------------------");
            sb.AppendLine("Std. Error:");
            sb.AppendLine(dataAvailableStdErr ? result.StandardError : "<n/a>");

            return sb.ToString();
        }

    }

}
